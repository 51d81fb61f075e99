/*
 * Awaitable gate: Task completes while the gate is open and stays pending while it is closed, so
 * awaiting it holds callers until Open. The gate starts open on a shared completed source. Close
 * swaps in a new pending source, Open completes it, and Dispose cancels it and parks the gate on a
 * shared cancelled source. All reads and state changes happen under one lock.
 */
namespace Seldavex.Mobile.Core
{
    using System.Reactive;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    public sealed class AsyncGate
    {
        public Task Task
        {
            get
            {
                lock (this.gatelock)
                    return this.currentTaskCompletion.Task;
            }
        }

        public void Close()
        {
            lock (this.gatelock)
            {
                if (this.currentTaskCompletion == DisposedTaskSource)
                    return;

                // Closing an already closed gate keeps the same pending task, so one Open releases
                // everyone who has awaited since the first Close.
                if (this.currentTaskCompletion.Task.IsCompleted)
                    this.currentTaskCompletion = new TaskCompletionSource<Unit>();
            }
        }

        public void Open()
        {
            lock (this.gatelock)
            {
                if (this.currentTaskCompletion == DisposedTaskSource)
                    return;

                if (!this.currentTaskCompletion.Task.IsCompleted)
                    this.currentTaskCompletion.TrySetResult(Unit.Default);
            }
        }

        public void Dispose()
        {
            lock (this.gatelock)
            {
                if (this.currentTaskCompletion == DisposedTaskSource)
                    return;

                // Current waiters see cancellation; TrySetCanceled is a no-op when the gate was
                // open, so the shared completed source is never changed.
                this.currentTaskCompletion.TrySetCanceled();
                // From now on Task returns a cancelled task, and Open and Close return at once.
                this.currentTaskCompletion = DisposedTaskSource;
            }
        }

        private readonly object gatelock = new object();
        private TaskCompletionSource<Unit> currentTaskCompletion = CompletedTaskSource;

        /// <summary>
        /// Runs before any instance field initializer, so currentTaskCompletion never starts as
        /// null.
        /// </summary>
        static AsyncGate()
        {
            CompletedTaskSource = new TaskCompletionSource<Unit>();
            DisposedTaskSource = new TaskCompletionSource<Unit>();

            CompletedTaskSource.SetResult(Unit.Default);
            DisposedTaskSource.SetCanceled();
        }
        private static readonly TaskCompletionSource<Unit> CompletedTaskSource;
        private static readonly TaskCompletionSource<Unit> DisposedTaskSource;
    }
}
