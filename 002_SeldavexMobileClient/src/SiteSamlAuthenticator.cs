/*
 * Runs site-level SAML login. It prompts for a username, resolves the user's site and SAML URI,
 * writes them into the shared AuthInfo, then hands off to a regular SAML authenticator from the
 * factory. Authenticate loops until a login result arrives. A client error or a cancellation
 * raised inside the inner steps restores the original SiteSamlAuthentication and prompts again. An
 * unknown user publishes the completed message and leaves with SiteSamlUserNotFoundException. A
 * cancellation at the username prompt itself escapes the loop, because GetUsername is called
 * outside the try block.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
	public class SiteSamlAuthenticator : IAuthenticatorSlim
	{
		readonly ServerUri serverUri;
		readonly AuthInfo authInfo;
		readonly ISiteSamlCredentialSource credentialSource;
		readonly IServerSiteSamlUriResolver siteSamlUriResolver;
		readonly IAuthenticatorSlimFactory samlAuthFactory;
		readonly IAuthenticationErrorObserver errorObserver;

		public SiteSamlAuthenticator (ServerUri serverUri,
									  AuthInfo authInfo,
									  ISiteSamlCredentialSource credentialSource,
									  IServerSiteSamlUriResolver siteSamlUriResolver,
									  IAuthenticatorSlimFactory samlAuthFactory,
									  IAuthenticationErrorObserver errorObserver)
		{
			if (serverUri == null) {
				throw new ArgumentNullException (nameof (serverUri));
			}
			if (authInfo == null) {
				throw new ArgumentNullException (nameof (authInfo));
			}
			if (credentialSource == null) {
				throw new ArgumentNullException (nameof (credentialSource));
			}
			if (siteSamlUriResolver == null) {
				throw new ArgumentNullException (nameof (siteSamlUriResolver));
			}
			if (samlAuthFactory == null) {
				throw new ArgumentNullException (nameof (samlAuthFactory));
			}
			if (errorObserver == null) {
				throw new ArgumentNullException (nameof (errorObserver));
			}

			this.serverUri = serverUri;
			this.authInfo = authInfo;
			this.credentialSource = credentialSource;
			this.siteSamlUriResolver = siteSamlUriResolver;
			this.samlAuthFactory = samlAuthFactory;
			this.errorObserver = errorObserver;
		}

		public async Task<LoginResult> Authenticate (CancellationToken cancellationToken, string siteIdentifier = null)
		{
			LoginResult loginResult = null;

			// This is captured once before the loop, so every retry restores the value from before
			// the first attempt, not one set in an earlier round.
			var originalSiteSamlAuthentication = authInfo.SiteSamlAuthentication;

			Action resetSiteSamlAuthenticator = () => {
				// reset site saml authentication to value before applying site username
				authInfo.SiteSamlAuthentication = originalSiteSamlAuthentication;
				loginResult = null;
			};

			// Each pass asks for a username again; only a non-null result from the inner
			// authenticator ends the loop.
			while (loginResult == null) {
				// check to see if we've been cancelled.
				cancellationToken.ThrowIfCancellationRequested ();

				// Asks the user to provide site username
				var username = await GetUsername (cancellationToken).ConfigureAwait (false);

				// This is tracked on every round, including rounds that later fail.
				Analytics.Instance.Track (Marker.LoginType, AnalyticsAttrKey.Type.ToString (), "SiteSAML");

				try {
					// Check to see if user exists on the given server
					var siteIdAndUrl = await GetSiteSamlSiteIdAndUrl (username, cancellationToken).ConfigureAwait (false);

					// Only the path and query of the resolved URI are kept. Item1 from the
					// resolver is stored here and also passed to the inner authenticator as its
					// site identifier.
					authInfo.SiteSamlAuthentication = new SiteSamlAuthentication ( 
						new SiteSamlUrl (
							siteIdAndUrl.Item2.PathAndQuery,		// Site SAML url
							siteIdAndUrl.Item1));					// Site ID

					// Perform normal SAML authentication
					var authenticator = samlAuthFactory.CreateAuthenticator (serverUri, authInfo);
					// The inner authenticator is built after authInfo is updated, so it sees the
					// new site SAML settings.
					loginResult = await authenticator.Authenticate (cancellationToken, siteIdAndUrl.Item1);

				} catch (SiteSamlUserNotFoundException) {
					// The completed message goes out before the rethrow; this exception ends the
					// loop and leaves Authenticate.
					credentialSource.PublishSiteSamlCompletedMessage ();
					throw;
				} catch (ClientException cle) {
					// The error is reported to the observer and logged, and then the loop prompts
					// for a username again.
					errorObserver.OnError (cle);
					Log.Debug ("SiteSamlAuthenticator", "Exception checking for site saml url: {0}", cle);
					// go back to login screen
					resetSiteSamlAuthenticator ();

				} catch (AuthenticationCanceledException) {
					// no action other than to reset the SiteSamlAuthenticator
					resetSiteSamlAuthenticator ();
				}
			}
			return loginResult;
		}

		/// <summary>
		/// A user cancellation at the prompt becomes AuthenticationCanceledException. Authenticate
		/// does not catch it here, because this call sits outside its try block.
		/// </summary>
		async Task<string> GetUsername (CancellationToken cancellationToken)
		{
			AuthInputResult<string> inputResult = null;

			while (inputResult == null) {
				cancellationToken.ThrowIfCancellationRequested ();

				try {
					inputResult = await credentialSource.GetSiteSamlUsername (serverUri, cancellationToken);
					// A result marked as cancelled by the user has no username, so it is turned
					// into an exception instead of being returned.
					if (inputResult.IsCancelledByUser)
						throw new AuthenticationCanceledException ();

					Log.Info ("SiteSamlAuthenticator", "Checking site saml for {0}", inputResult.Result);
				} catch (OperationCanceledException) {
					// sometimes TaskCancelledException is a wrapper for the actual original exception
					if (inputResult != null && inputResult.CancellationReason == CancellationReason.AbortLoggingInToServer) {
						// When the await itself is cancelled, inputResult is still null, so the
						// original OperationCanceledException is rethrown instead.
						throw new AuthenticationCanceledException ();
					} else {
						throw;
					}
				}

			}
			return inputResult.Result;
		}

		/// <summary>
		/// A null resolver result covers both SAML being off and the user being unknown. Both
		/// become SiteSamlUserNotFoundException, tracked in analytics before it is thrown.
		/// </summary>
		async Task<Tuple<string, Uri>> GetSiteSamlSiteIdAndUrl (string username, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested ();
			var result = await siteSamlUriResolver.GetSiteSamlSiteIdAndUri (username, cancellationToken).ConfigureAwait (false);
			if (result == null) {
				Analytics.Instance.Track (Marker.SiteSAMLUserNotFound);
				throw new SiteSamlUserNotFoundException ();
			}
			return result;
		}

	}
}
