/*
 * Picks the authenticator for a server from the authentication types listed in its auth info. For
 * each recognised type, the matching injected factory builds one authenticator. A single result is
 * used directly, and several are handed to the combine delegate. The result, possibly null, then
 * passes through the optional decorator; if it is still null, the resolver falls back to local
 * login when credentials are needed and to SAML otherwise. The four factories and the combiner are
 * required, and the decorator is optional.
 */
using System;
using System.Collections.Generic;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public sealed class AuthenticatorSlimResolver : IAuthenticatorSlimFactory
    {
        private readonly IAuthenticatorSlimFactory localAuthenticationFactory;
        private readonly IAuthenticatorSlimFactory samlAuthenticationFactory;
        private readonly IAuthenticatorSlimFactory siteSamlAuthenticationFactory;
        private readonly IAuthenticatorSlimFactory windowsIntegratedAuthenticationFactory;
        /// <summary>
        /// Called only when two or more types produced authenticators, never with zero or one.
        /// </summary>
        private readonly Func<IEnumerable<IAuthenticatorSlim>, IAuthenticatorSlim> combineAuthenticators;
        /// <summary>
        /// May replace or wrap the resolved authenticator, and receives null when no type was
        /// resolved; returning null triggers the fallback in CreateAuthenticator.
        /// </summary>
        private readonly Func<IAuthenticatorSlim, ServerUri, AuthInfo, IAuthenticatorSlim> authenticatorDecorator;

        public AuthenticatorSlimResolver(
            IAuthenticatorSlimFactory localAuthenticationFactory,
            IAuthenticatorSlimFactory samlAuthenticationFactory,
            IAuthenticatorSlimFactory windowsIntegratedAuthenticationFactory,
			IAuthenticatorSlimFactory siteSamlAuthenticationFactory,
            Func<IEnumerable<IAuthenticatorSlim>, IAuthenticatorSlim> combineAuthenticators,
            Func<IAuthenticatorSlim, ServerUri, AuthInfo, IAuthenticatorSlim> authenticatorDecorator
		)
        {
            if (localAuthenticationFactory == null)
            {
                throw new ArgumentNullException("localAuthenticationFactory");
            }

            if (samlAuthenticationFactory == null)
            {
                throw new ArgumentNullException("samlAuthenticationFactory");
            }

            if (windowsIntegratedAuthenticationFactory == null)
            {
                throw new ArgumentNullException("windowsIntegratedAuthenticationFactory");
            }

            if (siteSamlAuthenticationFactory == null)
            {
                throw new ArgumentNullException("siteSamlAuthenticationFactory");
            }

            if (combineAuthenticators == null)
            {
                throw new ArgumentNullException("combineAuthenticators");
            }

            this.localAuthenticationFactory = localAuthenticationFactory;
            this.samlAuthenticationFactory = samlAuthenticationFactory;
            this.siteSamlAuthenticationFactory = siteSamlAuthenticationFactory;
            this.windowsIntegratedAuthenticationFactory = windowsIntegratedAuthenticationFactory;
            this.combineAuthenticators = combineAuthenticators;
            // Without a decorator, an identity function is used, so the resolved authenticator, or
            // null, passes through unchanged.
            this.authenticatorDecorator = authenticatorDecorator ?? 
                    ((authenticator, serverUri, authInfo) => authenticator);
        }

        public IAuthenticatorSlim CreateAuthenticator(ServerUri serverUri, AuthInfo authInfo)
        {
            if (serverUri == null)
            {
                throw new ArgumentNullException("serverUri");
            }

            if (authInfo == null)
            {
                throw new ArgumentNullException("authInfo");
            }

            IAuthenticatorSlim authenticator = ResolveUsingAuthenticationType(serverUri, authInfo);
            // The decorator runs before the null check, so it can supply an authenticator even
            // when no type matched, or suppress one by returning null.
            authenticator = authenticatorDecorator(authenticator, serverUri, authInfo);

            // Example: with AuthenticationTypes empty and NeedsCredentials true, the result is the
            // local authenticator; with NeedsCredentials false, it is the SAML one.
            if (authenticator == null)
            {
                if (authInfo.NeedsCredentials)
                {
                    authenticator = localAuthenticationFactory.CreateAuthenticator(serverUri, authInfo);
                }
                else
                {
                    authenticator = samlAuthenticationFactory.CreateAuthenticator(serverUri, authInfo);
                }
            }

            return authenticator;
        }

        private IAuthenticatorSlim ResolveUsingAuthenticationType(ServerUri serverUri, AuthInfo authInfo)
        {
            var authenticationTypes = authInfo.AuthenticationTypes;

            if (authenticationTypes == null || authenticationTypes.Length == 0)
            {
                return null;
            }

            // Capacity matches the number of listed types, which is the most this loop can add; a
            // duplicated type produces a separate authenticator for each occurrence.
            var authenticators = new List<IAuthenticatorSlim>(authenticationTypes.Length);
            foreach (var authenticationType in authenticationTypes)
            {
                switch (authenticationType)
                {
                    case AuthenticationType.Local:
                        authenticators.Add(localAuthenticationFactory.CreateAuthenticator(serverUri, authInfo));
                        break;

                    case AuthenticationType.Saml:
                        authenticators.Add(samlAuthenticationFactory.CreateAuthenticator(serverUri, authInfo));
                        break;

                    case AuthenticationType.WindowsIntegrated:
                        authenticators.Add(windowsIntegratedAuthenticationFactory.CreateAuthenticator(serverUri, authInfo));
                        break;

                    case AuthenticationType.SiteSaml:
                        authenticators.Add(siteSamlAuthenticationFactory.CreateAuthenticator(serverUri, authInfo));
                        break;
                    default:
                        // Ignore unknown authentication types...
                        break;
                }
            }

            // Returning null lets CreateAuthenticator fall back, as when the list holds only
            // unrecognised values; a list of Local then Saml gives two authenticators, combined in
            // that order.
            if (authenticators.Count == 0)
            {
                return null;
            }
            else if (authenticators.Count == 1)
            {
                return authenticators[0];
            }
            else
            {
                return combineAuthenticators(authenticators);
            }
        }
    }
}
