/*
 * Local server started with a viz cache and a static asset cache, giving offline view URLs per
 * sheet id, with pause and resume hooks.
 */
namespace Seldavex.Mobile.Core
{
    public interface IOfflineLocalWebServer
    {
        bool IsRunning { get; }
        string SecurityKey { get; }

        void Start(ISheetVizCache sheetVizCache, IServerStaticAssetCache serverStaticAssetCache);
        void Stop();

        void OnResume();
        void OnPause();

        System.Uri GetOfflineViewUrl(string sheetId);

        bool OfflineViewExists(string sheetId);
    }
}
