/*
 * Serializes calls for one kind of async work. Each request gets its own task, but requests share
 * the running task unless it has finished or the comparison ranks the running parameter above the
 * new one; then the running task's token is cancelled and a fresh task starts. The current state
 * lives only as the latest value pushed into taskState. The join pairs each request with that
 * value and republishes the state afterwards, so requests queue until the previous one is handled.
 * Disposing stops the pipeline, and later GetTask calls throw.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Joins;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
	// Removes the need for locks in a lot of code.  Coordinates a task that is still in progress
	// with further requests, starting a new task only when the current one has completed or the
	// comparer asks for it.
	//
	// Accomplishes its purpose using ReactiveX and the subject mechanism to store state and an And/Then join.
    public sealed class TaskSynchronizer<TParameter> : IDisposable
    {
        private readonly ISubject<Request> requests = new Subject<Request>();

        private readonly ISubject<TaskState> taskState = new Subject<TaskState>();

        private readonly SingleAssignmentDisposable disposable = new SingleAssignmentDisposable();

        public TaskSynchronizer(
            Func<TParameter, CancellationToken, Task> createTask,
            Comparison<TParameter> parameterComparer,
            CancellationToken cancellationToken)
        {
            if (createTask == null)
            {
                throw new ArgumentNullException(nameof(createTask));
            }
            if (parameterComparer == null)
            {
                throw new ArgumentNullException(nameof(parameterComparer));
            }

            cancellationToken.ThrowIfCancellationRequested();

            // Synchronize serializes OnNext calls from concurrent GetTask callers, which a plain
            // Subject does not guard against.
            var synchronizedRequests = requests.Synchronize();

            var service = Observable.When(taskState.And(synchronizedRequests)
                .Then((TaskState state, Request request) =>
                {
                    // For example, if the comparison returns 1 for running parameter 5 against
                    // requested 3, a new task starts even though the old one still runs. A result
                    // of 0 or less joins the running task.
                    if (state.Task.IsCompleted || parameterComparer(state.Parameter, request.Parameter) > 0)
                    {
                        // Disposing the old state disposes its CancellationDisposable, which
                        // cancels the token handed to the replaced task.
                        state.Dispose();

                        // Linked to the constructor's token, so cancelling that token also cancels
                        // every task created here.
                        var t = new CancellationDisposable(CancellationTokenSource.CreateLinkedTokenSource(cancellationToken));
                        state = new TaskState(SafeInvoke(createTask, request.Parameter, t.Token), request.Parameter, t);
                    }

                    // The request's AsyncSubject completes, or errors, when the chosen task does,
                    // and that in turn completes the task GetTask returned.
                    state.Task.ToObservable().Subscribe(request.Result);

                    taskState.OnNext(state);

                    return state;
                }));

            disposable.Disposable =
                service.Do(currentState =>
                {
                    Log.Info(this, "{0}", currentState);
                })
                .Subscribe();
            
            // The seed is pushed only after subscribing, because a plain Subject keeps no values.
            // Since the seed task is already completed, the first request always starts a task.
            taskState.OnNext(new TaskState(Task.FromResult(0), parameter: default(TParameter), disposable: Disposable.Empty));
        }

        public void Dispose()
        {
            disposable.Dispose();
        }

        public Task GetTask(TParameter parameter)
        {
            if (disposable.IsDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }

            var unitSubject = new AsyncSubject<Unit>();

            var request = new Request(parameter, unitSubject);

            requests.OnNext(request);

            return unitSubject.ToTask();
        }

        /// <summary>
        /// Being async, this turns a synchronous throw from createTask into a faulted task instead
        /// of an exception inside the join handler.
        /// </summary>
        private static async Task SafeInvoke(Func<TParameter, CancellationToken, Task> function, TParameter parameter, CancellationToken cancellationToken)
        {
            await function(parameter, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        private sealed class Request
        {
            public Request(TParameter parameter, AsyncSubject<Unit> result)
            {
                Parameter = parameter;
                Result = result;
            }

            public TParameter Parameter { get; private set; }

            public AsyncSubject<Unit> Result { get; private set; }
        }

        private sealed class TaskState : IDisposable
        {
            /// <summary>
            /// Starting at -1 gives the first TaskState the id 0.
            /// </summary>
            private static int nextId = -1;

            private readonly int instanceId;

            private SingleAssignmentDisposable disposable = new SingleAssignmentDisposable();

            public TaskState(Task task, TParameter parameter, IDisposable disposable)
            {
                instanceId = Interlocked.Increment(ref nextId);
                Task = task;
                Parameter = parameter;

                this.disposable.Disposable = disposable;
            }

            public Task Task { get; private set; }

            public TParameter Parameter { get; private set; }

            public void Dispose()
            {
                disposable.Dispose();
            }
            public override string ToString()
            {
                return string.Format("[TaskState#{0}: Status={1}, Parameter({2})={3}]",
                    instanceId, Task.Status, typeof(TParameter).Name, Parameter);
            }
        }
    }
}
