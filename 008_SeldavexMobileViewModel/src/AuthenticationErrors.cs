/*
 * Keeps the latest authentication error in a behavior subject, which replays its current value to
 * each new subscriber, so a late subscriber still sees a pending error until ClearLastError pushes
 * null.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel
{
  public sealed class AuthenticationErrors : IAuthenticationErrorObserver
  {
    public IObservable<ExceptionHolder> Errors { get; }

    private readonly BehaviorSubject<ExceptionHolder> errorSubject =
      new BehaviorSubject<ExceptionHolder>(null);

    public AuthenticationErrors()
    {
      // Null clears and holders already marked observed are dropped; Observed is checked when a
      // value reaches a subscriber, so a holder marked after emission is not replayed to later
      // subscribers.
      Errors = Observable.Where(errorSubject, error => (error != null) && !error.Observed);
    }

    public void ClearLastError()
    {
      errorSubject.OnNext(null);
    }

    public void OnError(Exception error)
    {
      errorSubject.OnNext(new ExceptionHolder(error));
    }
  }
}
