/*
 * Turns a server address typed by the user into a verified portal connection.
 * CreateServerPortalSession parses the address, rejects public-site addresses and asks the
 * discovery client for connection info. When allowed, it retries with the opposite secure or
 * insecure form. The outcome reaches the caller through ICreatePortalCallbacks. A success also
 * completes the shared TaskCompletionSource and records the server in the recent list. One
 * CancellationTokenSource is shared: every request replaces it, and Cancel or Abort cancel
 * whatever request is in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Resources;


namespace Seldavex.Mobile.ViewModel
{
    public class SlimServerPortalConnectionViewModel
    {
        // Seldavex Online servers will be https and Seldavex Server servers may require explicitly allowing insecure connections
        private const bool DefaultSecureConnection = true;

        private static readonly Uri SeldavexPublicBrowserUri = new Uri("https://public.seldavex.com/");
        private static readonly Uri UntrustedCertificateKbArticleUri = 
            new Uri(HelpSystemUriFactory.UriForHelpLink(HelpSystemUriFactory.HelpLink.UntrustedCertificate));
        private static readonly Version MinimumServerMobileApiVersion = new Version(1, 0).Canonicalize();

        /// <summary>
        /// Receives the outcome of CreateServerPortalSession; OnNeedRedirectToBrowser is used when
        /// the app cannot continue but a browser may, optionally with a help link.
        /// </summary>
        public interface ICreatePortalCallbacks
        {
            void OnSuccess(string serverName);
            void OnError(string errorMessage);
            void OnCanceled();
            void OnNeedRedirectToBrowser(
                string messageTitle, string messageDescription, Uri browserUri, Uri moreInfoUri = null);
            void OnNeedSiteAuthenticationInfo();
        }

        /// <summary>
        /// Stands in when CreateServerPortalSession is given null callbacks, so the method can call
        /// them without null checks.
        /// </summary>
        private sealed class NullCreatePortalCallbacks : ICreatePortalCallbacks
        {

            public static readonly NullCreatePortalCallbacks Singleton = new NullCreatePortalCallbacks();

            public void OnSuccess(string serverName)
            {
                // Nada.
            }

            public void OnError(string errorMessage)
            {
                // Nada.
            }

            public void OnCanceled()
            {
                // Nada.
            }

            public void OnNeedRedirectToBrowser(
                string messageTitle, string messageDescription, Uri browserUri, Uri moreInfoUri = null)
            {
                // Nada.
            }

            public void OnNeedSiteAuthenticationInfo()
            {
                // Nada.
            }
        }

        private readonly IPortalDiscoveryClient discoveryClient;
        private readonly IRecentServerList recentServerList;
        private readonly TaskCompletionSource<ServerPortalConnectionInfo> taskCompletion;
        /// <summary>
        /// Null until the first request or Cancel; Cancel both cancels it and replaces it, so each
        /// request gets a fresh token.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public string CustomServerListTitle { get; }

        public bool RemoveSeldavexOnlineButton { get; }

        public bool RestrictsServerChoice { get; }

        public IEnumerable<Tuple<string, ServerUri>> CustomServers { get; }

        public SlimServerPortalConnectionViewModel(
            IPortalDiscoveryClient discoveryClient,
            IRecentServerList recentServers, 
            TaskCompletionSource<ServerPortalConnectionInfo> taskCompletion,
            bool restrictsServerChoice = false,
            bool removeSeldavexOnlineButton = false, 
            IEnumerable<Tuple<string, ServerUri>> customServers = null, 
            string customServerListTitle = null)
        {
            if (discoveryClient == null)
                throw new ArgumentNullException("discoveryClient");
            if (recentServers == null)
                throw new ArgumentNullException("recentServers");            
            if (taskCompletion == null)
                throw new ArgumentNullException("taskCompletion");

            this.discoveryClient = discoveryClient;
            this.recentServerList = recentServers;
            this.RestrictsServerChoice = restrictsServerChoice;
            this.RemoveSeldavexOnlineButton = removeSeldavexOnlineButton;
            this.CustomServerListTitle = customServerListTitle;
            // A null list becomes empty, so the lookup in HandleCreatePortalSuccess needs no null
            // check.
            this.CustomServers = customServers is null ? new Tuple<string,ServerUri>[0] : customServers;
            this.taskCompletion = taskCompletion;
        }

        public IReadOnlyList<ServerUri> RecentServers
        {
            get { return this.recentServerList.RecentServers; }
        }

        public void ClearRecentServerList()
        {
            this.recentServerList.ClearList();
        }


        /// <summary>
        /// Replacing the source after cancelling means a later request does not start out
        /// cancelled; the null-conditional covers the first call.
        /// </summary>
        public void Cancel()
        {
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Unlike Cancel, this also ends the shared task as canceled, so whoever awaits the
        /// connection info stops waiting; a task that is already complete is left as is.
        /// </summary>
        public void Abort()
        {
            Cancel();
            this.taskCompletion.TrySetCanceled();
        }

        public async Task CreateServerPortalSession(ICreatePortalCallbacks createPortalCallbacks, string serverUriString)
        {
            if (createPortalCallbacks == null)
            {
                createPortalCallbacks = NullCreatePortalCallbacks.Singleton;
            }

            ServerUri uri = null;
            bool isSchemaInferred;
            try
            {
                // No allowed-scheme list is passed; the isSchemaInferred flag it returns later
                // decides whether the fallback form may be tried.
                if (!ServerUri.TryParse(serverUriString, Enumerable.Empty<ServerScheme>(), out uri, out isSchemaInferred))
                {
                    createPortalCallbacks.OnError(Strings.SignInMalFormedServerName);
                    return;
                }

                // The same server with its secure-connection flag flipped, so a secure address
                // becomes insecure and vice versa; the public-site check below is made on this
                // flipped form.
                var alternateServerUri = new ServerUri(uri, !uri.UsesSecureConnection);
                
                //Check for Seldavex Public URIs
                if (UriUtil.IsSeldavexPublicServer(alternateServerUri))
                {
                    throw new SeldavexPublicNotSupportedException();
                }

                // if connecting fails with the scheme given, the alternateServerUri is tried
                var updatedConnectionInfo = await this.CreatePortalWithAlternate(
                    uri, alternateServerUri, isSchemaInferred).ConfigureAwait(false);
                
                // Item2 is null when the first attempt succeeded, and holds the first attempt's
                // failure when only the alternate address worked.
                ServerPortalConnectionInfo serverInfo = updatedConnectionInfo.Item1;
                ClientConnectionFailedException originalException = updatedConnectionInfo.Item2;

                // A mobile API below 1.0 or an unsupported document version sends the user to the
                // browser for that server instead of completing the task.
                if (!IsServerMobileApiVersionSupported(serverInfo.AuthInfo.Version.MobileApiVersion) || 
                    !ServerApiVersion.IsSupportedDocumentVersion(serverInfo.AuthInfo.Version.DocumentVersion))
                {
                    createPortalCallbacks.OnNeedRedirectToBrowser(
                        Strings.UnsupportedErrorTitle,
                        Strings.ServerNotSupportedErrorMessage, serverInfo.ServerUri);
                }
                else
                {
                    // Analytics only; the fallback path succeeds the same way whether or not this
                    // marker is tracked.
                    if (originalException != null &&
                        originalException.ErrorCode == ClientErrorCode.ServerNotTrusted)
                    {
                        //this means that we have connected sucessfully with a fallback protocol on the uri
                        Analytics.Instance.Track(Marker.Connection_Protocol_Fallback_Success);	
                    }

                    HandleCreatePortalSuccess(serverInfo, createPortalCallbacks.OnSuccess);
                }
            }
            catch (SeldavexPublicNotSupportedException)
            {
                createPortalCallbacks.OnNeedRedirectToBrowser( 
                    string.Empty, Strings.SeldavexPublicErrorMessage, SlimServerPortalConnectionViewModel.SeldavexPublicBrowserUri);
            }
            catch (ClientConnectionFailedException ex) when (ex.ErrorCode == ClientErrorCode.ServerNotTrusted)
            {
                Analytics.Instance.Track(Marker.ServerNotTrusted);
                // uri was set by the successful parse before any connection attempt could throw
                // this. Online servers get a plain error, while other servers are offered the
                // browser plus the help article on untrusted certificates.
                if (uri.IsOnline)
                {
                    createPortalCallbacks.OnError(Strings.UntrustedSeldavexOnlineErrorMessage);
                }
                else
                {
                    // Server, not Seldavex Online, so we give the user option to redirect to the browser.
                    // Note that it might happen that the redirect to the browser might fix the connection 
                    //   problem if the certificate is untrusted Java-side but not .Net-side.
                    createPortalCallbacks.OnNeedRedirectToBrowser(
                        Strings.UnsupportedErrorTitle,
                        Strings.UntrustedServerErrorMessage, uri, SlimServerPortalConnectionViewModel.UntrustedCertificateKbArticleUri);
                }
            }
            catch (ClientException ex)
            {
				// ServerNotFound and ProxyAuthenticationNeeded get specific messages; every other
				// client error code gets the generic invalid-response message.
				var errorMessage = Strings.SignInServerInvalidResponse;
                switch (ex.ErrorCode)
                {
                    case ClientErrorCode.ServerNotFound:
	                    errorMessage = Strings.SignInNoServerFound;
                        break;
                    case ClientErrorCode.ProxyAuthenticationNeeded:
                    	errorMessage = Strings.ProxyAuthNeededErrorMessage;
                        break;
                    default:
	                    errorMessage = Strings.SignInServerInvalidResponse;
                        break;
                }
            	createPortalCallbacks.OnError(errorMessage);
            }
            catch (OperationCanceledException)
            {
                // Reached when the discovery call reports cancellation, for instance after Cancel
                // or Abort.
                createPortalCallbacks.OnCanceled();
            }
            catch (Exception exception)
            {
                // Anything unexpected is reported and logged, and the user sees only a generic
                // message.
                Analytics.Instance.Report(exception);
                Log.Error(this, "Unexpected exception during CreateServerPortalSession: {0}", exception);
                createPortalCallbacks.OnError(Strings.UnknownError);
            }
        }

        /// <summary>
        /// Servers from the custom list are not added to the recent list. OnSuccess receives an
        /// empty name and runs before the shared task is completed.
        /// </summary>
        private void HandleCreatePortalSuccess(ServerPortalConnectionInfo serverInfo, Action<string> onSuccessAction)
        {
            if (!this.CustomServers.Any(pair => pair.Item2.Equals(serverInfo.ServerUri)))
            {
                this.recentServerList.AddToRecentServerList(serverInfo.ServerUri);
            }

            onSuccessAction(string.Empty);
            this.taskCompletion.TrySetResult(serverInfo);
        }


        /// <summary>
        /// Returns the connection info together with the first failure, if any. When the first
        /// attempt fails, the alternate is tried unless the first address was secure with an
        /// explicitly given scheme. Example: a secure address with an inferred scheme that fails is
        /// retried insecurely, and a failing insecure address is always retried securely. Only
        /// ClientConnectionFailedException triggers the retry; other errors propagate at once.
        /// </summary>
        private async Task<Tuple<ServerPortalConnectionInfo, ClientConnectionFailedException>> CreatePortalWithAlternate(
            ServerUri initialServerUri, ServerUri alternateServerUri, bool isSchemaInferred)
        {
            try 
            {
                return Tuple.Create(await GetServerPortalConnectionInfo(initialServerUri).ConfigureAwait(false),
                                    (ClientConnectionFailedException)null);
            }
            catch (ClientConnectionFailedException talkToServerException) 
            {
                if (initialServerUri.UsesSecureConnection && !isSchemaInferred)
                {
                    // The inital server URI is secure and the scheme was explicitly specified so we do not want to attempt the alternate URI.
                    throw;
                }

                Log.Warn(this, "Exception when connecting to server '{0}', going to try to connect to alternate server {1}", initialServerUri, alternateServerUri);

                //Save exception
                var originalException = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(talkToServerException);

                // Attempt to connect using the alternate connection method
                try 
                {
                    var updatedConnectionInfo = await this.GetServerPortalConnectionInfo(alternateServerUri);

                    //If we get a valid communication using the alternative connection, update the string.
                    Log.Info(this, "Retry was successful in connecting to server '{0}'", alternateServerUri);
                    return Tuple.Create(updatedConnectionInfo, (ClientConnectionFailedException)originalException.SourceException);
                }
                catch (ClientConnectionFailedException ex2) 
                {
                    // the retry was not successful
                    Log.Error(this, "Exception occured on retry to server '{0}' with this exception: {1}. Throwing original exception...", alternateServerUri, ex2);
                    // The caller therefore sees the first address's failure, for example its
                    // ServerNotTrusted code, not the alternate's.
                    originalException.Throw();

                    //INVALID NOT REACHABLE
                    throw;
                }
            }
        }

        /// <summary>
        /// Calling Cancel first cancels any earlier request on the old token and gives this one a
        /// new token, so at most one discovery request holds a live token.
        /// </summary>
        private async Task<ServerPortalConnectionInfo> GetServerPortalConnectionInfo(ServerUri serverUri)
        {
            this.Cancel();
            return await this.discoveryClient.GetConnectionInfo(serverUri, this.cancellationTokenSource.Token).ConfigureAwait(false);
        }

        private bool IsServerMobileApiVersionSupported(Version mobileApiVersion)
        {
            // A server version below the 1.0 minimum, such as 0.9, is unsupported.
            return mobileApiVersion >= SlimServerPortalConnectionViewModel.MinimumServerMobileApiVersion;
        }
    }
}
