using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
	public static class CancellationTokenExtensions
	{
		/// <summary>
		/// Returns a task that completes as cancelled only when cancellation is requested through the
		/// <paramref name="cancellationToken"/>.
		/// </summary>
		public static Task AsTask(this CancellationToken cancellationToken)
		{
			// CancellationToken.None can't be cancelled, so the task never completes.
			return Task.Delay(-1, cancellationToken);
		}
	}
}
