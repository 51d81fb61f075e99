namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Handles serializing and deserializing IServerPortalSessions.
    /// </summary>
    public interface IServerPortalSessionDeserializer
    {
        /// <summary>
        /// Serializes the specified session into a string.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns>The serialized string.</returns>
        string Serialize(IServerPortalSession session);

        /// <summary>
        /// Deserializes the specified string into a session.
        /// </summary>
        /// <param name="sessionInfo">The serialized string.</param>
        /// <returns>The session.</returns>
        IServerPortalSession Deserialize(string sessionInfo);
    }
}
