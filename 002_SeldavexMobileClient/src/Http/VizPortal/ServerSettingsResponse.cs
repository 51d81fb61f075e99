/*
 * Wraps the ServerSettings result of a settings request, exposing exactly what the constructor was
 * given.
 */
namespace Seldavex.Mobile.Client.Http.VizPortal
{
    /// <summary>
    /// Response for ServerSettings.
    /// </summary>
    public sealed class ServerSettingsResponse
    {
        public ServerSettings Result { get; }

        public ServerSettingsResponse(ServerSettings result)
        {
            Result = result;
        }
    }
}
