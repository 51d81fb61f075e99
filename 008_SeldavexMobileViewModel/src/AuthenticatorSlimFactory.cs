/*
 * Builds one authenticator factory per sign-in kind (local, SAML, site SAML and Windows
 * integrated) and hands them to an AuthenticatorSlimResolver along with two wrapping delegates.
 * Whenever user input is needed, the factories publish a message through the shared MessageManager
 * carrying a TaskCompletionSource that the UI side completes. A single site selector and a single
 * error observer are shared by every authenticator built here. Each wrapped authenticator gets
 * OAuth pre- and post-authentication layers when the server's mobile API version supports OAuth. A
 * shared credential-clearing delegate backs both ClearCredentials and the SAML credential sources.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.ViewModel
{
  public sealed class AuthenticatorSlimFactory : IAuthenticatorSlimFactory, ICachedCredentialsAuthenticatorSlimFactory
  {
    /// <summary>
    /// Resolver built at the end of the constructor; CreateAuthenticator only forwards to it.
    /// </summary>
    private readonly IAuthenticatorSlimFactory innerFactory;
    /// <summary>
    /// Captured by the SAML credential sources as well as used by ClearCredentials, so both paths
    /// remove the same tokens, stored credentials and cookies.
    /// </summary>
    private readonly Func<ServerUri, Task> clearCredentialsDelegate;

    public AuthenticatorSlimFactory(IHttpClientSession httpSession, 
                                    ICredentialStorage credentialStorage,
                                    IOAuthTokenStorage tokenStorage,
                                    IHttpCookieManager cookieManager,
                                    IAuthenticationErrorObserver errorObserver,
                                    bool isNTLMSupported = true)
    {
      if (httpSession == null)
        throw new ArgumentNullException(nameof(httpSession));
      if (errorObserver == null)
        throw new ArgumentNullException(nameof(errorObserver));
      if (cookieManager == null)
        throw new ArgumentNullException(nameof(cookieManager));

      // Token removal runs first and outside the try, so an exception from it reaches the awaiting
      // caller and the credential and cookie steps are skipped; failures in those two steps are
      // only logged.
      clearCredentialsDelegate = async (serverUri) =>
      {
        await OAuthTokenPurger
          .RemoveTokens(serverUri, new OAuthHttpClient(httpSession), tokenStorage, CancellationToken.None)
          .ConfigureAwait(false);
        try
        {
          credentialStorage.ClearCredentials();
          cookieManager.PurgeCookies(serverUri);
        }
        catch (Exception e)
        {
          Log.Error(this, "Error when clearing credentials: ", e);
        }
      };

      // Created once and reused by every local authenticator this factory builds.
      IServerLocalAuthenticationFactory localServerAuthFactory =
        new HttpServerLocalAuthenticationFactory(httpSession);
      // Asks the UI to choose among the sites by publishing SelectSiteMessage with the list and
      // the completion source to settle.
      ISiteSelector siteSelector = new MessagingSiteSelector(
        (siteList, taskCompletion) =>
        {
          MessageManager.Singleton.Publish(new SelectSiteMessage(siteList, taskCompletion));
        });
      // Each call builds a fresh source chain for the given server: a messaging source that
      // publishes NeedLocalCredentialsMessage, wrapped by a saved-credential source over
      // credentialStorage.
      IAuthenticatorSlimFactory localAuthenticationFactory = AuthenticatorFactory.Create(
        (serverUri, authInfo) =>
        {
          ILocalCredentialSource localSource = new MessagingLocalCredentialSource(
            (username, taskCompletion) =>
            {
              MessageManager.Singleton.Publish(
                new NeedLocalCredentialsMessage(serverUri, username, taskCompletion));
            });
          ILocalCredentialSource savedLocalSource = new SavedLocalCredentialSource(
            credentialStorage, localSource);
          IServerLocalAuthentication server =
            localServerAuthFactory.CreateServerLocalAuthentication(serverUri, authInfo);
          // The last callback reads RememberMe each time it is invoked, not when the authenticator
          // is built, so a later change to the setting is picked up.
          return new LocalAuthenticator(savedLocalSource, server, siteSelector, errorObserver,
                                        () => new Tuple<ServerUri, bool>(
                                                serverUri, credentialStorage.RememberMe));
        }
      );

      IServerSamlAuthenticationFactory samlServerAuthFactory =
        new HttpServerSamlAuthenticationFactory(httpSession);
      // Both SAML sources publish different messages (NeedSamlCredentialsMessage for the main one,
      // NeedSamlForSiteCredentialsMessage for the one passed last) but clear credentials through
      // the same shared delegate.
      IAuthenticatorSlimFactory samlAuthenticationFactory = AuthenticatorFactory.Create(
        (serverUri, authInfo) =>
        {
          ISamlCredentialSource samlSource =
            new MessagingSamlCredentialSource((preauthenticationUrl,taskCompletion) =>
            {
              MessageManager.Singleton.Publish(
                  new NeedSamlCredentialsMessage(serverUri, preauthenticationUrl, taskCompletion));
            },
            async (uri) =>
            {
              await clearCredentialsDelegate((ServerUri)uri);
            });

          ISamlCredentialSource gallerySamlSource =
            new MessagingSamlCredentialSource((preauthenticationUrl, taskCompletion) =>
            {
              MessageManager.Singleton.Publish(
                  new NeedSamlForSiteCredentialsMessage(serverUri, preauthenticationUrl, taskCompletion));
            },
            async (uri) =>
            {
              await clearCredentialsDelegate((ServerUri)uri);
            });

          IServerSamlAuthentication samlServer =
            samlServerAuthFactory.CreateServerSamlAuthentication(serverUri, authInfo);
          // The pre-authentication URL is read from the server object created just above for this
          // server URI.
          return new SamlAuthenticator(samlServer.SamlPreAuthenticationUrl,
                                       samlSource, samlServer, siteSelector, errorObserver,
                                       gallerySamlSource);
        }
      );

      IServerSiteSamlUriResolverFactory siteSamlUriResolverFactory =
        new HttpSiteSamlUriResolverFactory(httpSession);
      // SiteSamlAuthenticator receives samlAuthenticationFactory, so this block depends on the
      // SAML factory being built first.
      IAuthenticatorSlimFactory siteSamlAuthenticationFactory = AuthenticatorFactory.Create(
        (serverUri, authInfo) =>
        {
          ISiteSamlCredentialSource samlSiteSource =
            new SiteSamlCredentialSource(
              (server, taskCompletion) =>
              {
                MessageManager.Singleton.Publish(new NeedSiteSamlUsernameMessage(server, taskCompletion));
              },
              () =>
              {
                // The completion message carries no data, so the shared singleton is published.
                MessageManager.Singleton.Publish(SiteSamlCompletedMessage.Singleton);
              });

          IServerSiteSamlUriResolver serverSamlUriResolver = siteSamlUriResolverFactory.CreateSiteSamlUriResolver(serverUri, authInfo);

          return new SiteSamlAuthenticator(serverUri, authInfo, samlSiteSource, serverSamlUriResolver,
            samlAuthenticationFactory, errorObserver);
        }
      );

      IServerWindowsIntegratedAuthenticationFactory windowsIntegratedAuthFactory =
    new HttpServerWindowsIntegratedAuthenticationFactory(httpSession);

      // With isNTLMSupported false no Windows authenticator is built; the resolver's Windows slot
      // gets the local factory instead.
      IAuthenticatorSlimFactory windowsAuthenticationFactory = isNTLMSupported
      ? AuthenticatorFactory.Create(
        (serverUri, authInfo) =>
        {
          // The Kerberos URL is the server URI extended with the path from authInfo, while the
          // server object below is created from the plain server URI.
          UriBuilder kerbUri = new UriBuilder(serverUri);
          kerbUri.AppendToPath(authInfo.ServerMethods.KerberosLoginUrl.Url);
          IServerWindowsIntegratedAuthentication kerberosServer =
            windowsIntegratedAuthFactory.CreateAuthentication(serverUri, authInfo);
          return new WindowsIntegratedAuthenticator(kerbUri.Uri, kerberosServer,
                                                    siteSelector, errorObserver);
        }
      )
      : localAuthenticationFactory;

      // Wraps an authenticator in OAuth layers only when the server's mobile API version supports
      // OAuth; otherwise it returns the input unchanged.
      Func<IAuthenticatorSlim, ServerUri, AuthInfo, IAuthenticatorSlim> oauthComposition =
        (innerAuthenticator, serverUri, authInfo) =>
        {
          if (MobileApiVersion.SupportsOAuth(authInfo.Version.MobileApiVersion))
          {
            IOAuthClient oauthClient = new OAuthHttpClient(httpSession);
            IEnumerable<string> identifiers;
            var primaryIdentifier =
              SlimOAuthClientIdentifiers.GetPrimaryIdentifier(tokenStorage.DeviceIdentifer);
            // Online servers, or any server when foreground OAuth is enabled, get both the primary
            // and background identifiers; otherwise only the background identifier goes to the
            // post-authenticator, though the primary one is still passed to the pre-authenticator.
            if (serverUri.IsOnline || FeatureFlags.ForegroundOAuthEnabled)
            {
              identifiers = new[]
                { primaryIdentifier,
                  SlimOAuthClientIdentifiers.GetBackgroundIdentifier(tokenStorage.DeviceIdentifer) };
            }
            else
            {
              identifiers = new[]
                { SlimOAuthClientIdentifiers.GetBackgroundIdentifier(tokenStorage.DeviceIdentifer) };
            }
            // The post-authenticator wraps the inner authenticator and the pre-authenticator wraps
            // that, so the pre-authenticator is outermost; both share one OAuth client and the
            // token storage.
            return new OAuthPreauthenticatorSlim(new OAuthPostauthenticatorSlim(innerAuthenticator,
                                                                                oauthClient,
                                                                                tokenStorage,
                                                                                identifiers),
                                                 oauthClient,
                                                 tokenStorage,
                                                 primaryIdentifier,
                                                 (ServerUri)serverUri);
          }
          else
          {
            return innerAuthenticator;
          }
        };


      // Besides the four factories, the resolver receives one delegate that builds a
      // CompositeAuthenticatorSlim with the shared error observer, and the OAuth composition
      // above.
      innerFactory = new AuthenticatorSlimResolver(localAuthenticationFactory,
                                                   samlAuthenticationFactory,
                                                   windowsAuthenticationFactory,
                                                   siteSamlAuthenticationFactory,
                                                   a => new CompositeAuthenticatorSlim(a, errorObserver),
                                                   oauthComposition);
    }

    public IAuthenticatorSlim CreateAuthenticator(ServerUri serverUri, AuthInfo authInfo)
    {
      return innerFactory.CreateAuthenticator(serverUri, authInfo);
    }

    /// <summary>
    /// Returns the delegate's task unawaited; a caller has to await it to observe a token-removal
    /// failure.
    /// </summary>
    public Task ClearCredentials(ServerUri serverUri)
    {
      return clearCredentialsDelegate(serverUri);
    }
  }
}
