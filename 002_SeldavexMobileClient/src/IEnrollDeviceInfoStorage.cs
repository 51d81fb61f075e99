namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Handles storing and retreiving enroll-device info.
    /// </summary>
    public interface IEnrollDeviceInfoStorage
    {
        /// <summary>
        /// Saves the specified EnrollDeviceInfo info for the server and site ids.
        /// </summary>
        /// <param name="serverId">The server Id.</param>
        /// <param name="siteId">The site Id.</param>
        /// <param name="info">The EnrollDeviceInfo.</param>
        void SaveEnrollDeviceInfo(string serverId, string siteId, EnrollDeviceInfo info);

        /// <summary>
        /// Reads the EnrollDeviceInfo for the specified site and server.
        /// </summary>
        /// <param name="serverId">The server Id.</param>
        /// <param name="siteId">The site Id.</param>
        /// <returns>The requested info.</returns>
        EnrollDeviceInfo ReadEnrollDeviceInfo(string serverId, string siteId);
    }
}
