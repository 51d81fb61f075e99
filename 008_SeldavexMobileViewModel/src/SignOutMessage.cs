using Seldavex.Mobile.Client;

namespace Seldavex.Mobile.ViewModel {
    /// <summary>
    /// Sent when the user signs out of the server
    /// </summary>
    public sealed class SignOutMessage {
        /// <summary>
        /// Both addresses are carried so listeners can match the session by either one. Neither is
        /// checked for null here.
        /// </summary>
        public SignOutMessage(ServerUri originalServer, ServerUri effectiveServer) {
            this.OriginalServer = originalServer;
            this.EffectiveServer = effectiveServer;
        }

        public ServerUri OriginalServer { get; }
        public ServerUri EffectiveServer { get; }
    }
}
