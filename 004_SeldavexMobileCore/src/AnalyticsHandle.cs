using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Seldavex.Mobile.Core
{
	/// <summary>
	/// Times one analytics event from construction until disposal and optionally fans Start, Stop,
	/// data and abort calls out to wrapped handles.
	/// </summary>
	public sealed class AnalyticsHandle : IDisposable
	{
		private readonly string identifier;
		private readonly IDictionary<string, string> table;
		private readonly Stopwatch timer = new Stopwatch();

		private bool disposed;
		private List<IAnalyticsHandle> handles;

		/// <summary>
		///   Instantiate an <see cref="AnalyticsHandle" />
		/// </summary>
		/// <param name="identifier">Identifies the event being timed.</param>
		/// <param name="table">
		///   Additional information about the timed event.  This data will be logged with the generated
		///   analytic event.
		/// </param>
		/// <remarks>
		///   It is recommended that identifier be a string defined as a constant in a shared name space so that
		///   analytic event identifiers are unique, even if defined in different parts of the codebase.
		/// </remarks>
		public AnalyticsHandle(string identifier, IDictionary<string, string> table = null)
		{
			this.identifier = identifier;
			this.table = table;

			// The clock starts at construction, so time before an explicit Start is counted unless
			// Start restarts it.
			timer.Start();
		}

		/// <summary>
		///   Instantiate an <see cref="AnalyticsHandle" />
		/// </summary>
		/// <param name="handles"></param>
		/// <param name="identifier">Identifies the event being timed.</param>
		/// <param name="table">
		///   Additional information about the timed event.  This data will be logged with the generated
		///   analytic event.
		/// </param>
		/// <remarks>
		///   It is recommended that identifier be a string defined as a constant in a shared name space so that
		///   analytic event identifiers are unique, even if defined in different parts of the codebase.
		/// </remarks>
		public AnalyticsHandle(List<IAnalyticsHandle> handles, string identifier,
			IDictionary<string, string> table = null)
		{
			this.identifier = identifier;
			this.handles = handles;
			this.table = table;

			timer.Start();
		}

		/// <summary>
		///   Restarts the timer and starts the wrapped handles.
		/// </summary>
		public void Start()
		{
			// Restart discards any time measured since construction.
			timer.Restart();
			if (handles == null) return;
			foreach (var handler in handles)
				handler?.Start();
		}

		/// <summary>
		///   Optionally Stops the timer, otherwise the dispose method will.
		///   The recommended usage is to use the 'using' keyword
		/// </summary>
		public void Stop()
		{
			if (timer.IsRunning)
				timer.Stop();
			if (handles == null) return;
			foreach (var handler in handles)
				handler?.Stop();
		}

		/// <summary>
		/// Only the wrapped handles receive the data; the table logged by this instance on dispose
		/// is not changed.
		/// </summary>
		public void AddOrUpdateData(string key, string value)
		{
			if (handles == null) return;
			foreach (var handler in handles)
				handler?.AddOrUpdateData(key, value);
		}

		public void AbortTimer(bool abortTimer)
		{
			if (handles == null) return;
			foreach (var handler in handles)
				handler?.AbortTimer(abortTimer);
		}

		/// <summary>
		///   Stops the timer and logs its results.
		/// </summary>
		/// <remarks>
		///   Callers should either call <see cref="Stop" /> or dispose this instance
		///   within a short period of time from it being created.  Failure to do so will
		///   result in inaccurate measurements.
		/// </remarks>
		public void Dispose()
		{
			// Dispose is idempotent; a second call logs nothing and does not touch the wrapped
			// handles again.
			if (disposed)
				return;

			disposed = true;

			// The elapsed time is frozen before it is logged, and the wrapped handles are stopped
			// before they are disposed.
			if (timer.IsRunning)
				Stop();

			string tableData = string.Empty;
			if (table != null)
			{
				// A failure while formatting the table is logged and the timed event is still
				// logged with empty table data.
				try
				{
					tableData = string.Join(", ", table.Select(kvp => kvp.Key + " = " + kvp.Value));
				}
				catch (Exception ex)
				{
					Analytics.Logger($"__Track: {identifier}: failed to track event - {ex.Message}");
				}
			}


			Analytics.Logger($"__TrackTimedEvent: {identifier}: {timer.ElapsedMilliseconds} :{tableData}");
			if (handles == null) return;
			foreach (var handler in handles)
				handler?.Dispose();
			// Clearing the list keeps these handles from being reached through this instance
			// afterwards.
			handles.Clear();
		}
	}
}
