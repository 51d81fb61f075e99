/*
 * Represents one signed-in session for the UI: server and site names, the user's display name, and
 * two action lists, one for help and sign-out and one for site switching. Sign-out runs the
 * injected action, logs a ClientException rather than rethrowing it, then publishes a
 * SignOutMessage on the shared MessageManager. Signouts listens for that message, filtered by
 * original server, so code holding this view model can react when the session ends. Site switching
 * tracks an analytics event and then delegates to the injected action; missing optional actions
 * become no-op tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;

using System.Reactive;
using System.Reactive.Linq;

using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.ViewModel {
    public sealed partial class SessionViewModel : ISessionViewModel {
        private readonly ServerUri originalServer;
        private readonly ServerUri effectiveServer;
        /// <summary>
        /// When set through ServerName, this replaces the original server's display name; null
        /// falls back to that display name.
        /// </summary>
        private string? serverNameOverride = null;
        private readonly IReadOnlyList<Site> possibleSites;
        private readonly Func<Task> signoutAction;
        private readonly Func<Site, Task> siteSelectionAction;

        public string SiteName { get; }
        public string UserName { get; }

        public IActionListViewModel ServerActionsViewModel { get; }

        public IActionListViewModel SiteActionsViewModel { get; }

        public InteractiveViewCapabilities InteractiveViewCapabilities { get; }

        /// <summary>
        /// This session holds no repository; its creator hands one over separately.
        /// </summary>
        public IServerMetadataRepository Repository { get; }

        /// <summary>
        /// Emits each time this session signs out (SignOut publishes the SignOutMessage).
        /// </summary>
        public IObservable<Unit> Signouts => MessageManager.Singleton.GetObservable<SignOutMessage>()
            .Where(message => this.originalServer.Equals(message.OriginalServer)).Select(_ => Unit.Default);

        /// <summary>
        /// originalServer, authenticationResult and interactiveViewCapabilities are required. The
        /// two actions are optional and are replaced by already-completed no-op tasks.
        /// </summary>
        public SessionViewModel(ServerUri originalServer, ServerUri? effectiveServer, AuthenticationResult authenticationResult, InteractiveViewCapabilities interactiveViewCapabilities, Func<Task>? signoutAction = null, Func<Site, Task>? siteSelectionAction = null) {
            if(originalServer is null) {
                throw new ArgumentNullException(nameof(originalServer));
            }
            if(authenticationResult is null) {
                throw new ArgumentNullException(nameof(authenticationResult));
            }
            if (interactiveViewCapabilities is null) {
                throw new ArgumentNullException(nameof(interactiveViewCapabilities));
            }

            this.originalServer = originalServer;
            // A null effective server means the session talks to the original server itself.
            this.effectiveServer = effectiveServer ?? originalServer;

            // A missing Site or User yields an empty name rather than null.
            this.SiteName = authenticationResult?.Site?.Name ?? string.Empty;
            this.UserName = authenticationResult?.User?.DisplayName ?? string.Empty;

            this.InteractiveViewCapabilities = interactiveViewCapabilities;

            // With no site list, GetSiteActions produces an empty action list.
            this.possibleSites = authenticationResult?.SiteList ?? new Site[0];
            if(signoutAction == null) {
                signoutAction = () => { return Task.FromResult(0); };
            }
            this.signoutAction = signoutAction;
            if(siteSelectionAction == null) {
                this.siteSelectionAction = (Site _) => { return Task.FromResult(0); };
            }
            else {
                // Only a supplied action is wrapped, so analytics are tracked for real site
                // changes and never for the no-op default.
                this.siteSelectionAction = async (Site site) => {
                    Analytics.Instance.Track(Marker.SiteSelected, "Action", "ChangeSite");
                    await siteSelectionAction(site).ConfigureAwait(false);
                };
            }

            // Each list is given a method that returns a completed task holding the actions.
            this.ServerActionsViewModel = new ActionsViewModel(GetServerActions);
            this.SiteActionsViewModel = new ActionsViewModel(GetSiteActions);
        }

        public string ServerName {
            // Setting the override to null restores the original server's display name.
            get => this.serverNameOverride ?? this.originalServer.ServerDisplayName;
            set => this.serverNameOverride = value;
        }

        private void HandleSignOutException(ClientException exception) {
            // log.
            Log.Warn(this, "Exception signing out from server (original:{0}, effective:{1}): {2}", 
                            this.originalServer, 
                            this.effectiveServer, 
                            exception);
        }

        /// <summary>
        /// The SignOutMessage is published even when the sign-out action threw a ClientException,
        /// so Signouts fires and the session ends either way. Any other exception type propagates
        /// and skips the publish.
        /// </summary>
        public async Task SignOut() {
            try {
                await this.signoutAction().ConfigureAwait(false);
            }
            catch (ClientException ce) {
                this.HandleSignOutException(ce);
            }

            MessageManager.Singleton.Publish(new SignOutMessage(this.originalServer, this.effectiveServer));
        }

        /// <summary>
        /// Only publishes a message; a subscriber to OpenHelpMessage does the showing, and the
        /// returned task is already complete.
        /// </summary>
        public Task OpenHelp() {
            MessageManager.Singleton.Publish(OpenHelpMessage.Singleton);
            return Task.FromResult(0);
        }

        private Task<IReadOnlyList<ISelectAction>> GetServerActions() {
            return Task.FromResult<IReadOnlyList<ISelectAction>>(new ISelectAction[] {
                new SelectAction(Strings.OpenHelpActionTitle, this.OpenHelp),
                new SelectAction(Strings.SignOutOfServerActionTitle, this.SignOut)
            });
        }

        private async Task OnSiteSelection(Site site) {
            await this.siteSelectionAction(site).ConfigureAwait(false);
        }

        /// <summary>
        /// The current site is moved to the front and the other sites keep their order. For
        /// example, sites A, B, C with current site B give B, A, C. The name match is ordinal and
        /// case-sensitive.
        /// </summary>
        private Task<IReadOnlyList<ISelectAction>> GetSiteActions() {
            var actions = new List<ISelectAction>();
            foreach (Site site in this.possibleSites) {
                if (site.Name.Equals(this.SiteName, StringComparison.Ordinal)) {
                    // foreach gives each iteration its own site variable, so each lambda selects
                    // the site it was built for.
                    actions.Insert(0, new SelectAction(site.Name, () => this.OnSiteSelection(site), false));
                }
                else {
                    actions.Add(new SelectAction(site.Name, () => this.OnSiteSelection(site), false));
                }
            }
            return Task.FromResult((IReadOnlyList<ISelectAction>)actions);
        }
    }

    /// <summary>
    /// Request that help be shown.
    /// </summary>
    public sealed class OpenHelpMessage {
        /// <summary>
        /// The private constructor keeps Singleton as the only instance.
        /// </summary>
        private OpenHelpMessage() {
        }

        public static readonly OpenHelpMessage Singleton = new OpenHelpMessage();
    }
}
