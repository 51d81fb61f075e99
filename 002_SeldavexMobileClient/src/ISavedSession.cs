using System;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Handles storing and retrieving a portal session.
    /// </summary>
    public interface ISavedSession
    {
        /// <summary>
        /// Saves the specified portal session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="result">The AuthenticationResult.</param>
        void SaveSession(IServerPortalSession session, AuthenticationResult result);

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
        Tuple<IServerPortalSession, AuthenticationResult> GetSavedSession();
    }
}
