// Stands in for the phone's main (UI) thread: one thread running posted callbacks in order.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace StandIn
{
	sealed class MainLoop : SynchronizationContext
	{
		readonly BlockingCollection<(SendOrPostCallback d, object s)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
		readonly Action<Exception> onError;
		readonly Thread thread;
		int busy;
		public DateTime LastWork { get; private set; } = DateTime.UtcNow;
		public MainLoop(Action<Exception> onError)
		{
			this.onError = onError;
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start();
		}
		public bool Idle => queue.Count == 0 && busy == 0;
		public override SynchronizationContext CreateCopy() => this;
		public override void Post(SendOrPostCallback d, object state) { if (!queue.IsAddingCompleted) queue.Add((d, state)); }
		public override void Send(SendOrPostCallback d, object state)
		{
			if (Thread.CurrentThread == thread) { d(state); return; }
			using var done = new ManualResetEventSlim();
			Exception error = null;
			Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
			done.Wait();
			if (error != null) onError(error);
		}
		public void Stop() => queue.CompleteAdding();
		void Loop()
		{
			SetSynchronizationContext(this);
			foreach (var (d, s) in queue.GetConsumingEnumerable())
			{
				Interlocked.Increment(ref busy);
				try { d(s); }
				catch (Exception e) { onError(e); }
				finally { Interlocked.Decrement(ref busy); LastWork = DateTime.UtcNow; }
			}
		}
		public void Settle(int quietMs, int maxMs)
		{
			var end = DateTime.UtcNow.AddMilliseconds(maxMs);
			while (DateTime.UtcNow < end && !(Idle && (DateTime.UtcNow - LastWork).TotalMilliseconds >= quietMs)) Thread.Sleep(10);
		}
	}
}
