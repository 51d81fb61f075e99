/*
 * Backs a signed-in session screen: it exposes the server, site and user names, offers server
 * actions (help, sign out) and site-switching actions, and relays sign-out. Sign-out runs the
 * injected action and then raises a private event that the Signouts observable wraps. A
 * subscription made at construction signs out automatically when a reauthentication failure
 * message is published.
 */
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Resources;

using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Reactive;



namespace Seldavex.Mobile.ViewModel
{
    public sealed partial class SlimSessionViewModel : ISessionViewModel
    {
        private readonly ServerUri originalServer;

        /// <summary>
        /// Sites from the connection info, turned into site-switching actions by GetSiteActions.
        /// </summary>
        private readonly IReadOnlyList<Site> possibleSites;

        private readonly Func<Task> signoutAction;

        private readonly Func<Site, Task> siteSelectionAction;

        private string serverNameOverride;

        private IDisposable reauthFailedSubscription;


        public IServerMetadataRepository Repository { get; }

        public string SiteName { get; }

        public string UserName { get; }

        public IActionListViewModel ServerActionsViewModel { get; }

        public IActionListViewModel SiteActionsViewModel { get; }

        public IObservable<Unit> Signouts { get; }

        public InteractiveViewCapabilities InteractiveViewCapabilities { get; }


        public SlimSessionViewModel(
            ServerPortalConnectionInfo connectionInfo,
            IServerMetadataRepository repository,
            InteractiveViewCapabilities interactiveViewCapabilities,
            Func<Task> signoutAction = null,
            Func<Site, Task> siteSelectionAction = null)
        {
            if (connectionInfo == null)
                throw new ArgumentNullException("connectionInfo");

            if (repository == null)
                throw new ArgumentNullException("repository");

            if (interactiveViewCapabilities == null)
                throw new ArgumentNullException("interactiveViewCapabilities");


            this.Repository = repository;
            this.originalServer = connectionInfo.ServerUri;
            // connectionInfo is already known to be non-null here; the null-conditionals cover a
            // missing site or user, which yield empty names.
            this.SiteName = connectionInfo?.Site?.Name ?? String.Empty;
            this.UserName = connectionInfo?.User?.DisplayName ?? String.Empty;
            this.InteractiveViewCapabilities = interactiveViewCapabilities;

            this.possibleSites = connectionInfo.SiteList;

            // Missing actions become completed no-op tasks, so SignOut and site selection can
            // always be awaited.
            if (signoutAction == null)
            {
                signoutAction = () => Task.FromResult(0);
            }

            this.signoutAction = signoutAction;
            if (siteSelectionAction == null)
            {
                this.siteSelectionAction = _ => Task.FromResult(0);
            }
            else
            {
                // Wrapped so that every site change is tracked in analytics before the caller's
                // action runs.
                this.siteSelectionAction = async site =>
                {
                    Analytics.Instance.Track(Marker.SiteSelected, "Action", "ChangeSite");

                    await siteSelectionAction(site).ConfigureAwait(false);
                };
            }

            this.ServerActionsViewModel = new ActionsViewModel(this.GetServerActions);
            this.SiteActionsViewModel = new ActionsViewModel(this.GetSiteActions);

            //Use Rx to wrap the CompletedSignout event.
            this.Signouts = Observable.FromEvent(
                handler => this.CompletedSignOut += handler, handler => this.CompletedSignOut -= handler);

            // Signs out on a reauthentication failure and disposes the subscription once that
            // sign-out finishes, after which further messages are ignored.
            this.reauthFailedSubscription = MessageManager.Singleton.GetObservable<ReauthenticationFailedMessage>().Subscribe(
                async _ =>
                {
                    await this.SignOut();
                    this.reauthFailedSubscription.Dispose();
                });
        }

        public string ServerName
        {
            // A set value takes precedence over the server's display name; setting null restores
            // the display name.
            get { return this.serverNameOverride ?? this.originalServer.ServerDisplayName; }
            set { this.serverNameOverride = value; }
        }

        public async Task SignOut()
        {
            await this.signoutAction.Invoke().ConfigureAwait(false);
            
            // Copied to a local so that a handler removed between the null check and the call
            // cannot cause a null reference.
            var handler = this.CompletedSignOut;
            
            if (handler != null)
                handler();
        }

        public Task OpenHelp()
        {
            MessageManager.Singleton.Publish(OpenHelpMessage.Singleton);
            return Task.FromResult(0);
        }


        private async Task OnSiteSelection(Site site)
        {
            await this.siteSelectionAction(site).ConfigureAwait(false);
        }

        private Task<IReadOnlyList<ISelectAction>> GetServerActions()
        {
            return Task.FromResult<IReadOnlyList<ISelectAction>>(new ISelectAction[]
            {
                new SelectAction(Strings.OpenHelpActionTitle, this.OpenHelp),
                new SelectAction(Strings.SignOutOfServerActionTitle, this.SignOut)
            });
        }

        /// <summary>
        /// The current site is moved to the front and the others keep their order: with sites A, B,
        /// C and current site B, the list is B, A, C. Names compare ordinally, so case matters.
        /// </summary>
        private Task<IReadOnlyList<ISelectAction>> GetSiteActions()
        {
            var siteActions = new List<ISelectAction>();

            foreach (var site in this.possibleSites)
            {
                if (site.Name.Equals(this.SiteName, StringComparison.Ordinal))
                    siteActions.Insert(0, new SelectAction(site.Name, () => this.OnSiteSelection(site)));
                else
                    siteActions.Add(new SelectAction(site.Name, () => this.OnSiteSelection(site)));
            }

            return Task.FromResult<IReadOnlyList<ISelectAction>>(siteActions);
        }


        private event Action CompletedSignOut;
    }
}
