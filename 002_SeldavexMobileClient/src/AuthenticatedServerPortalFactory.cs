namespace Seldavex.Mobile.Client
{
    using System;

    /// <summary>
    /// Decorates an <see cref="IServerPortalFactory"/> with server authentication.
    /// </summary>
    public sealed class AuthenticatedServerPortalFactory : IServerPortalFactory
    {
        private readonly IServerPortalFactory innerFactory;
        private readonly Func<IServerPortal, System.Threading.CancellationToken, System.Threading.Tasks.Task> authenticator;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticatedServerPortalFactory"/> class.
        /// </summary>
        /// <param name="innerFactory">The wrapped factory.</param>
        /// <param name="serverInfo">The server connection info.</param>
        /// <param name="authenticator">Authenticates an <see cref="IServerPortal"/> instance.</param>
        /// <exception cref="ArgumentNullException"><paramref name="innerFactory"/> was <c>null</c>.
        /// 	<para>-or-</para>
        /// 	<para><paramref name="serverInfo"/> was <c>null</c>.</para>
        /// 	<para>-or-</para>
        /// 	<para><paramref name="authenticator"/> was <c>null</c>.</para>
        /// </exception>
        public AuthenticatedServerPortalFactory(IServerPortalFactory innerFactory, ServerPortalConnectionInfo serverInfo, Func<ServerPortalConnectionInfo, System.Threading.CancellationToken, System.Threading.Tasks.Task> authenticator)
        {
            if (innerFactory == null)
            {
                throw new ArgumentNullException("innerFactory");
            }
            if (serverInfo == null)
            {
                throw new ArgumentNullException("serverInfo");
            }
            if(null == authenticator)
            {
                throw new ArgumentNullException("authenticator");
            }

            this.innerFactory = innerFactory;
            // Captures serverInfo so every created portal authenticates with the same connection
            // info, whichever portal instance asks.
            this.authenticator = (IServerPortal serverPortal, System.Threading.CancellationToken cancellationToken) =>
            {
                return authenticator.Invoke(serverInfo, cancellationToken);
            };
        }

        #region IServerPortalFactory

        /// <returns>An <see cref="IServerPortal"/> decorated with authentication.</returns>
        /// <inheritdoc/>
        public IServerPortal CreateServerPortal(string siteIdentifier)
        {
            // Each call wraps a fresh inner portal for the given site with the same authenticator.
            return new AuthenticatedServerPortal(this.innerFactory.CreateServerPortal(siteIdentifier), this.authenticator);
        }

        #endregion
    }
}
