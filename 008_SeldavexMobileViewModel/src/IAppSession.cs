/*
 * Declares how a session is started, producing session view models as an observable sequence.
 */
using Seldavex.Mobile.Domain;

using System;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.ViewModel
{
    public interface IAppSession
    {
        IObservable<ISessionViewModel> Start();
    }
}
