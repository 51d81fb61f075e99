namespace Seldavex.Mobile.ViewModel {
    /// <summary>
    /// Warn that a session has begun and an initial landing viewmodel should be selected.
    /// This corresponds to device-specific navigation actions.
    /// </summary>
    public sealed class NewSessionMessage {
        /// <summary>
        /// The private constructor keeps the shared Singleton as the only instance.
        /// </summary>
        private NewSessionMessage() {
        }

        public static readonly NewSessionMessage Singleton = new NewSessionMessage();
    }
}
