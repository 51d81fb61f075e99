/*
 * Tries a sequence of authenticators in order and returns the first login result that succeeds.
 * Known failure types are caught and remembered so that the next authenticator can be tried. The
 * remembered error is reported to the observer just before the next attempt, and the last one is
 * wrapped in the exception thrown when none succeeds. Exceptions of other types are not caught and
 * end the whole attempt at once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public sealed class CompositeAuthenticatorSlim : IAuthenticatorSlim
    {
#pragma warning disable HAA0604
        private const string ExceptionMessage = "Unable to authenticate using any of the available authentication types.";
#pragma warning restore HAA0604

        /// <summary>
        /// Enumerated afresh on every Authenticate call, in the order it yields.
        /// </summary>
        private readonly IEnumerable<IAuthenticatorSlim> authenticators;
        private readonly IAuthenticationErrorObserver errorObserver;

        public CompositeAuthenticatorSlim(IEnumerable<IAuthenticatorSlim> authenticators, IAuthenticationErrorObserver errorObserver)
        {
            if (authenticators == null)
            {
                throw new ArgumentNullException("authenticators");
            }

            if (errorObserver == null)
            {
                throw new ArgumentNullException("errorObserver");
            }

            this.authenticators = authenticators;
            this.errorObserver = errorObserver;
        }

        public async Task<LoginResult> Authenticate(CancellationToken cancellationToken, string siteIdentifier)
        {
            Exception lastException = null;


            foreach (var authenticator in authenticators)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Reporting happens only when another authenticator is about to run, so the error
                // from the final attempt reaches callers as the inner exception rather than
                // through the observer.
                if (lastException != null)
                {
                    errorObserver.OnError(lastException);
                }

                try
                {
                    return await authenticator.Authenticate(cancellationToken, siteIdentifier).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (WindowsIntegratedException error)
                {
                    // With the flag on, a Windows integrated failure is dropped, so it is neither
                    // reported nor attached as the inner exception.
                    if (FeatureFlags.DisableKerberosError)
                    {
                        Log.Debug("CompositeAuthenticatorSlim", "Authenticate (Slim): caught a WindowsIntegratedException, DisableKerberosError is true, blanking exception");
                        lastException = null;
                    }
                    else
                    {
                        Log.Debug("CompositeAuthenticatorSlim", "Authenticate (Slim): caught a WindowsIntegratedException, DisableKerberosError is false, keeping exception");
                        lastException = error;
                    }
                }
                catch (SiteSamlUserNotFoundException)
                {
                    // lastException is left as it was, so an earlier failure is still reported or
                    // wrapped.
                    Log.Debug("CompositeAuthenticatorSlim", "Site specific SAML not found for the specified user.");
                }
                catch (ClientException error)
                {
                    Log.Debug("CompositeAuthenticatorSlim", "Authenticate (Slim): caught a ClientException");
                    lastException = error;
                }
            }

            cancellationToken.ThrowIfCancellationRequested();

            // Null here means no error was remembered: the sequence was empty, or every failure
            // was dropped or was a site SAML user-not-found.
            if (lastException == null)
            {
                throw new ClientException(ExceptionMessage, ClientErrorCode.Unspecified);
            }
            else
            {
                throw new ClientException(ExceptionMessage, lastException, ClientErrorCode.Unspecified);
            }
        }
    }
}
