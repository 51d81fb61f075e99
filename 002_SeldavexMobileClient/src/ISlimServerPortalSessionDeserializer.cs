namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Handles serializing and deserializing IServerPortalSessions.
    /// </summary>
    public interface ISlimServerPortalSessionDeserializer
    {
        /// <summary>
        /// Serializes the specified session into a string.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <returns>The serialized string.</returns>
        string Serialize(ServerPortalConnectionInfo info);

        /// <summary>
        /// Deserializes the specified string into a session.
        /// </summary>
        /// <param name="sessionInfo">The serialized string.</param>
        /// <returns>The session.</returns>
        ServerPortalConnectionInfo Deserialize(string sessionInfo);
    }
}
