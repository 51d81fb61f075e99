/*
 * Performs SAML login and site switching for one server. Each call builds a fresh client session
 * for the given site identifier through the injected delegate. It then sends a single request
 * message through that session and returns the server's login result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    public sealed class HttpServerSamlAuthentication : IServerSamlAuthentication
    {
        private readonly Func<string, IClientSession> createClientSession;

        public Uri SamlPreAuthenticationUrl
        {
            get;
        }

        public HttpServerSamlAuthentication(Uri samlPreauthenticationUrl, Func<string, IClientSession> createClientSession)
        {
            if (samlPreauthenticationUrl == null)
            {
                throw new ArgumentNullException("samlPreauthenticationUrl");
            }

            if (createClientSession == null)
            {
                throw new ArgumentNullException("createClientSession");
            }

            this.SamlPreAuthenticationUrl = samlPreauthenticationUrl;
            this.createClientSession = createClientSession;
        }

        /// <summary>
        /// The authentication URL is supplied per call and is sent inside the message, with false
        /// as the message's second argument.
        /// </summary>
        public async Task<LoginResult> SamlLogin(string siteIdentifier, Uri authenticationUrl, CancellationToken cancellationToken)
        {
            var requestMessage = new SamlLoginRequestMessage(authenticationUrl, false);
            return await createClientSession(siteIdentifier).SendRequest<LoginResult>(requestMessage, cancellationToken).
                ConfigureAwait(continueOnCapturedContext: false);
        }

		public async Task<LoginResult> SwitchSite(string siteIdentifier, CancellationToken cancellationToken)
		{
			// Uses the shared SwitchSiteMessage.Singleton, so the target site comes only from the
			// session created for siteIdentifier.
			return await createClientSession(siteIdentifier).SendRequest<LoginResult>(SwitchSiteMessage.Singleton, cancellationToken).
                ConfigureAwait(continueOnCapturedContext: false);
		}
	}
}
