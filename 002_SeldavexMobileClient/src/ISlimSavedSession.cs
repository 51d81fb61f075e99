namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Handles storing and retrieving a portal session.
    /// </summary>
    public interface ISlimSavedSession
    {
        /// <summary>
        /// Saves the specified portal session.
        /// </summary>
        /// <param name="serverInfo">The session.</param>
        void SaveSession(ServerPortalConnectionInfo serverInfo);

        /// <summary>
        /// Clears any currently saved session.
        /// </summary>
        void ClearSession();

        /// <summary>
        /// Determines whether this instance has a saved session.
        /// </summary>
        /// <returns>true if this instance has a saved session, otherwise false.</returns>
        bool HasSavedSession();

        /// <summary>
        /// Gets the saved portal session or null if it does not exist.
        /// </summary>
        /// <returns>the saved IServerPortalSession.</returns>
        ServerPortalConnectionInfo GetSavedSession();
    }
}
