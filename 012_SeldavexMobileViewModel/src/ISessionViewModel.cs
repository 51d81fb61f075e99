/*
 * Describes the signed-in session: site, user and server names, action lists for server and site,
 * capabilities and a metadata repository. It also exposes sign-out, help, and an observable of
 * sign-out events.
 */
using System;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Client;
using System.Threading.Tasks;
using System.Reactive;

namespace Seldavex.Mobile.ViewModel
{
    public interface ISessionViewModel
    {
        string SiteName { get; }
        string UserName { get; }
        IActionListViewModel ServerActionsViewModel { get; }
        IActionListViewModel SiteActionsViewModel { get; }
        string ServerName { get; }
        InteractiveViewCapabilities InteractiveViewCapabilities { get; }

        Task SignOut();
        Task OpenHelp();
        IServerMetadataRepository Repository { get; }
        IObservable<Unit> Signouts { get; }
    }
}
