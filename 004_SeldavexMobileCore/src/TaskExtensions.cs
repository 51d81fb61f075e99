using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
	public static class TaskExtensions
	{
		/// <summary>Convert this task into a task that faults in response to the
		///          <paramref name="ct"/>. Effectively converting the original task from
		///          one that cannot be cancelled to one that can.
		///          This can be useful for wrapping a method that cancels its work to always fault on
		///          cancellation while still capturing the result of the operation thats being wrapped.
		///
		///          When the original task completes first, this will effectively complete the same. If
		///          the cancellation token requests cancellation first, this will fault in the same way
		///          that <see cref="Task.Delay(int, CancellationToken)"/> would fault.</summary>
		/// <exception cref="TaskCanceledException">If the task is cancelled through the
		///          <paramref name="ct"/>.</exception>
		public static async Task<T> OrCancel<T>(this Task<T> task, CancellationToken ct)
		{
			// The .ConfigureAwait(false) is likely useless here because it only
			// matters when other code is also awaiting the Task being worked on.
			// There shouldn't be any contention here so avoid the marshalling.
			var cancelTask = ct.AsTask();
			// If cancellation wins, awaiting the canceled delay throws TaskCanceledException. The
			// original task keeps running and its outcome is not observed.
			if (cancelTask == await Task.WhenAny(task, cancelTask).ConfigureAwait(false))
			{
				await cancelTask.ConfigureAwait(false);
			}

			// When the task wins, its own result or exception is passed through unchanged.
			return await task.ConfigureAwait(false); // Unwrap any exceptions
		}

		/// <summary>Convert this task into a task that faults in response to the
		///          <paramref name="ct"/>. Effectively converting the original task from
		///          one that cannot be cancelled to one that can.
		///          This can be useful for wrapping a method that cancels its work to always fault on
		///          cancellation while still capturing the result of the operation thats being wrapped.
		///
		///          When the original task completes first, this will effectively complete the same. If
		///          the cancellation token requests cancellation first, this will fault in the same way
		///          that <see cref="Task.Delay(int, CancellationToken)"/> would fault.</summary>
		/// <exception cref="TaskCanceledException">If the task is cancelled through the
		///          <paramref name="ct"/>.</exception>
		public static async Task OrCancel(this Task task, CancellationToken ct)
		{
			// The .ConfigureAwait(false) is likely useless here because it only
			// matters when other code is also awaiting the Task being worked on.
			// There shouldn't be any contention here so avoid the marshalling.
			var cancelTask = ct.AsTask();
			// Same rule as the generic overload: the cancellation task throws if it finishes
			// first.
			if (ReferenceEquals(cancelTask, await Task.WhenAny(task, cancelTask).ConfigureAwait(false)))
			{
				await cancelTask.ConfigureAwait(false);
			}

			await task.ConfigureAwait(false); // Unwrap any exceptions
		}
	}
}
