/*
 * Session whose Start emits a single placeholder session view model and then completes.
 */
using System;
using System.Reactive.Linq;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.ViewModel
{    
  public sealed class EmptySession : IAppSession
  {
    public IObservable<ISessionViewModel> Start()
    {
      return Observable.Return<FakeSessionViewModel>(new FakeSessionViewModel());
    }
  }
}
