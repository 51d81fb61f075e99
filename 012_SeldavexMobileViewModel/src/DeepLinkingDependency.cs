/*
 * Holds the services a deep-linked view needs: view capabilities, a reauthentication callback, the
 * server URI and a site identifier. A static Instance slot lets callers share one set of these
 * values.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel
{
    public class DeepLinkingDependency
    {
        /// <summary>
        /// Has a public setter and nothing in this class assigns it, so it stays null until some
        /// caller stores a dependency here.
        /// </summary>
        public static DeepLinkingDependency Instance { get; set; }

        public InteractiveViewCapabilities ViewCapabilities { get; }
        public Func<CancellationToken, Task> ReauthFunc { get; }
        public ServerUri ServerUri { get; }
        public string SiteIdentifier { get; }

        public DeepLinkingDependency(
            InteractiveViewCapabilities capabilities,
            Func<CancellationToken, Task> reauthFunc,
            ServerUri serverUri,
            string siteIdentifier)
        {
            ViewCapabilities = capabilities;
            ReauthFunc = reauthFunc;
            ServerUri = serverUri;
            SiteIdentifier = siteIdentifier;
        }
    }
}
