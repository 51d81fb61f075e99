/*
 * Adapts a caller-supplied delegate into an IAuthenticatorSlimFactory, so a lambda can be used
 * wherever that factory interface is expected. Each CreateAuthenticator call passes its server URI
 * and auth info straight to the delegate.
 */
using System;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Client
{
    public static class AuthenticatorFactory
    {
        public static IAuthenticatorSlimFactory Create(
            Func<ServerUri, AuthInfo, IAuthenticatorSlim> createFactory
        )
        {
            // The delegate is checked once here, which is why the private class stores it without
            // a null check of its own.
            if (createFactory == null)
            {
                throw new ArgumentNullException("createFactory");
            }

            return new AnonynousAuthenticatorSlimFactory(createFactory);
        }

        private sealed class AnonynousAuthenticatorSlimFactory : IAuthenticatorSlimFactory
        {
            private readonly Func<ServerUri, AuthInfo, IAuthenticatorSlim> createFactory;

            public AnonynousAuthenticatorSlimFactory(
                Func<ServerUri, AuthInfo, IAuthenticatorSlim> createFactory
            )
            {
                this.createFactory = createFactory;
            }

            public IAuthenticatorSlim CreateAuthenticator(ServerUri serverUri, AuthInfo authInfo)
            {
                return createFactory(serverUri, authInfo);
            }
        }
    }
}
