/*
 * Runs the two calls of local sign-in against a server: fetch a public encryption key, then send a
 * login whose password is already encrypted under the key named by keyIdentifier. Each call builds
 * a new client session through the injected delegate and returns that session's typed reply.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client.Http
{
    public sealed class HttpServerLocalAuthentication : IServerLocalAuthentication
    {
        public HttpServerLocalAuthentication(Func<string, IClientSession> createClientSession)
        {
            if (createClientSession == null)
                throw new ArgumentNullException(nameof(createClientSession));

            this.createClientSession = createClientSession;
        }

        public async Task<IEncryptionKey> GetPublicKey(CancellationToken cancellationToken)
        {
            // No site is chosen before login, so the key request goes through a session created
            // with a null site identifier.
            var session = createClientSession(null);
            return await session.SendRequest<IEncryptionKey>(PublicKeyRequestMessage.Singleton, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<LoginResult> Login(string siteIdentifier, string userName, byte[] encryptedPassword, string keyIdentifier, CancellationToken cancellationToken)
        {
            // Unlike the key request, the login session is created for the caller's site.
            var session = createClientSession(siteIdentifier);
            var requestMessage = new LoginRequestMessage(userName, encryptedPassword, keyIdentifier);
            return await session.SendRequest<LoginResult>(requestMessage, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        private readonly Func<string, IClientSession> createClientSession;
    }
}
