using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Joins;

namespace Seldavex.Mobile.Cache
{
	/// <summary>
	/// Memoizes requests for an observable. This allows the first request initiate caching
	/// for a request, but allows subsequent requests to observe that cached result.
	/// </summary>
	/// <remarks>
	/// <para>
	/// If the provided observable fails, or the memoizer is reset, the observable
	/// is observed again on the next request.
	/// </para>
	/// </remarks>
	public sealed class SerialObservableMemoizer : IDisposable
	{
		private static readonly IObservable<Unit> CompletedBehavior = Observable.Return(Unit.Default);
		private static readonly Action<Unit> NoActionUnit = _ => { };
		private static readonly Action NoAction = () => { };

		private readonly IObservable<Unit> _initialBehavior;
		private readonly Action _onReset;
		private readonly ISubject<IObservable<Unit>> _state = new Subject<IObservable<Unit>>();
		private readonly ISubject<ISubject<Unit>> _request = new Subject<ISubject<Unit>>();
		private readonly ISubject<ISubject<Unit>> _reset = new Subject<ISubject<Unit>>();
		private IDisposable _subscription;

		/// <summary>
		/// Creates a new memoizer that returns a unit once.
		/// </summary>
		/// <param name="behavior">A unit observable to wrap.</param>
		public SerialObservableMemoizer(IObservable<Unit> behavior)
			: this(behavior, NoAction)
		{ }

		/// <summary>
		/// Creates a new memoizer that returns a unit once.
		/// </summary>
		/// <param name="behavior">A unit observable to wrap.</param>
		/// <param name="onReset">An action to execute when the cache is reset.</param>
		public SerialObservableMemoizer(IObservable<Unit> behavior, Action onReset)
		{
			if (behavior == null)
			{
				throw new ArgumentNullException("behavior");
			}

			if (onReset == null)
			{
				throw new ArgumentNullException("onReset");
			}

			_initialBehavior = behavior;
			_onReset = onReset;

			// The join pairs one state value with one request. The state is consumed, so the next
			// request waits until a new state is pushed. Requests and resets are therefore handled
			// one after another, in order.
			var handleRequest = _state.And(_request).Then((currentBehavior, result) =>
			{
				currentBehavior.Subscribe(
						NoActionUnit,
						exception =>
						{
							result.OnError(exception);
							// On failure the initial behavior is restored, so the next request
							// runs it again instead of replaying the error.
							_state.OnNext(_initialBehavior);
						},
						() =>
						{
							result.OnNext(Unit.Default);
							result.OnCompleted();
							// After success the state becomes an immediate unit, so later requests
							// complete at once without running the behavior.
							_state.OnNext(CompletedBehavior);
						}
				);
				return Unit.Default;
			});

			// A reset also consumes the state. If a request is still in flight, the reset waits
			// until that request pushes its next state.
			var handleReset = _state.And(_reset).Then((currentBehavior, result) =>
			{
				_onReset();
				_state.OnNext(_initialBehavior);
				result.OnNext(Unit.Default);
				result.OnCompleted();
				return Unit.Default;
			});

			_subscription = Observable.When(handleRequest, handleReset).Subscribe();
			// Pushed only after the join is subscribed, because the plain Subject would drop a
			// value sent before any subscriber.
			_state.OnNext(_initialBehavior);
		}

		/// <summary>
		/// Disposes of this memoizer and prevents it from further executing operations.
		/// </summary>
		public void Dispose()
		{
			_subscription.Dispose();
		}

		/// <summary>
		/// Requests that the underlying observable be observed. If the observable
		/// has not yet been observed, or was reset since its last observation, then
		/// it will be observed for a result. If the observable has already completed
		/// then the cached result will be used.
		/// </summary>
		/// <returns>The observable result.</returns>
		public IObservable<Unit> Request()
		{
			// AsyncSubject holds the final result, so a caller that subscribes after completion
			// still receives it.
			var observable = new AsyncSubject<Unit>();
			_request.OnNext(observable);
			return observable.AsObservable();
		}

		/// <summary>
		/// Reset the memoized data, causing the contained observable to be
		/// requested again when <see cref="Request"/> is called.
		/// </summary>
		public IObservable<Unit> Reset()
		{
			var observable = new AsyncSubject<Unit>();
			_reset.OnNext(observable);
			return observable.AsObservable();
		}
	}
}
