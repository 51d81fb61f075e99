using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel {
    /// <summary>
    /// Sent to indicate that the authenticated user has changed
    /// independent of server and/or site.
    /// </summary>
    public sealed class NewUserMessage {
        /// <summary>
        /// The user and both server addresses are stored as given, so listeners can tell a user
        /// change from a server change. Null is not rejected here.
        /// </summary>
        public NewUserMessage(AuthenticatedUser user, ServerUri originalServer, ServerUri effectiveServer) {
            this.User = user;
            this.OriginalServer = originalServer;
            this.EffectiveServer = effectiveServer;
        }

        /// <summary>
        /// Identify the new user.
        /// </summary>
        public AuthenticatedUser User { get; }
        public ServerUri OriginalServer { get; }
        public ServerUri EffectiveServer { get; }
    }
}
