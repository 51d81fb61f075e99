using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http;

namespace Seldavex.Mobile.Core
{
    public class OfflineLocalWebServer : IOfflineLocalWebServer, IDisposable
    {
        const string SheetIdKey = "sheetid";

        HttpServer httpServer;
        /// <summary>
        /// A port of -1 means no listener could be bound; Start then leaves the caches and key
        /// unchanged.
        /// </summary>
        int port = -1;
        ISheetVizCache sheetVizCache;
        IServerStaticAssetCache serverStaticAssetCache;
        string securityKey;

        /// <summary>
        /// -1 marks that no offline view has been served yet, so static asset requests resolve
        /// against no version until an offline view request sets one.
        /// </summary>
        long serverStaticResourceVersion;

        static OfflineLocalWebServer instance;

        OfflineLocalWebServer()
        {
        }

        /// <summary>
        /// Gets the single, globally shared instance of <see cref="OfflineLocalWebServer" />.
        /// </summary>
        /// <value>The instance.</value>
		public static OfflineLocalWebServer Instance
        {
            get
            {
                // Lazy creation here is not synchronized; two threads calling it at once could
                // each create an instance.
                if (instance == null)
                    instance = new OfflineLocalWebServer();
                return instance;
            }
        }

        /// <summary>
        /// Clear all resources used for the web server.
        /// </summary>
        public void Dispose()
        {
            httpServer?.Dispose();
            httpServer = null;
        }

        /// <summary>
        /// Determines whether this instance is running.
        /// </summary>
        /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
        public bool IsRunning
        {
            get { return httpServer != null && httpServer.IsRunning; }
        }

        /// <summary>
        /// Gets and returns SecurityKey.
        /// </summary>
        /// <value>SecurityKey.</value>
        public string SecurityKey
        {
            get
            {
                // The key is hidden while stopped because Stop clears it and requests need a
                // running server anyway.
                if (!IsRunning)
                    return null;
                return securityKey;
            }
        }

        /// <summary>
        /// Starts the server and prepares sheet, worksheet to be requested.
        /// </summary>
        /// <param name="sheetVizCache">Sheet viz cache.</param>
        /// <param name="serverStaticAssetCache">Server static asset cache.</param>
        public void Start(ISheetVizCache sheetVizCache, IServerStaticAssetCache serverStaticAssetCache)
        {
            if (sheetVizCache == null)
                throw new ArgumentNullException(nameof(sheetVizCache));
            if (serverStaticAssetCache == null)
                throw new ArgumentNullException(nameof(serverStaticAssetCache));

            EnsureHttpServerIsRunning();
            // Caches and a fresh key are recorded only when a port was bound; every successful
            // Start replaces the previous key, so older offline URLs stop passing the access-key
            // check.
            if (port != -1)
            {
                Log.Debug(this, $"{nameof(OfflineLocalWebServer)} started with port: {port}");
                // invalid initial version
                serverStaticResourceVersion = -1;
                this.sheetVizCache = sheetVizCache;
                this.serverStaticAssetCache = serverStaticAssetCache;
                securityKey = GenerateRandomSecurityKey();
            }
        }

        // call it to make sure that httpserver is running, and if it's not or can't start then find an available port and start.
        void EnsureHttpServerIsRunning()
        {
            if (IsRunning)
                return;

            var httpServerInitializationRequired = false;
            // Restarting the existing server reuses its port; only if rebinding fails is a new
            // server created.
            if (httpServer != null)
            {
                try
                {
                    httpServer.Start();
                }
                catch (Exception e) when (e is System.Net.HttpListenerException || e is System.Net.Sockets.SocketException)
                {
                    httpServerInitializationRequired = true;
                }
            }

            if (httpServer == null || httpServerInitializationRequired)
            {
                if (httpServer != null)
                {
                    httpServer.Dispose();
                    httpServer = null;
                }
                port = -1;

                // default port ranger to 49152-65535
                for (var p = 49152; p < 65536; p++)
                {
                    try
                    {
                        httpServer = new HttpServer(p);
                        // Each new HttpServer needs its handler registered again because handlers
                        // belong to the instance.
                        httpServer.AddHandler(httpListenerContext => PredictRequest(httpListenerContext), httpListenerContext => HandleRequest(httpListenerContext));
                        httpServer.Start();
                        port = p;
                    }
                    catch (Exception e) when (e is System.Net.HttpListenerException || e is System.Net.Sockets.SocketException)
                    {
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Stops the server and reset some states.
        /// </summary>
        public void Stop()
        {
            // The key is cleared first, so requests that arrive during shutdown fail the
            // access-key check.
            securityKey = null;
            httpServer?.Stop();
            Log.Debug(this, $"{nameof(OfflineLocalWebServer)} stopped");
        }

        /// <summary>
        /// Callback function to start the server and recover states when application resumes.
        /// </summary>
        public void OnResume()
        {
            // Resume restarts only if Start succeeded at least once before, because Stop keeps the
            // caches.
            if (sheetVizCache != null && serverStaticAssetCache != null)
                Start(sheetVizCache, serverStaticAssetCache);
        }

        /// <summary>
        /// Callback function to stop the server when application pauses.
        /// </summary>
        public void OnPause()
        {
            Stop();
        }

        /// <summary>
        /// Gets the offline view URL.
        /// </summary>
        /// <returns>The offline view URL.</returns>
        /// <param name="sheetId">Sheet identifier.</param>
        public Uri GetOfflineViewUrl(string sheetId)
        {
            if (sheetId == null)
                throw new ArgumentNullException(nameof(sheetId));

            if (!IsRunning)
                return null;

            return new Uri(new UriBuilder("http", HttpServer.ServerAddress, port).Uri, $"offlineview?sheetid={sheetId}&:offlinemode=true&");
        }

        /// <summary>
        /// Checks whether the offline view for the sheet exists.
        /// </summary>
        /// <returns><c>true</c>, if view exists was offlined, <c>false</c> otherwise.</returns>
        /// <param name="sheetId">Sheet identifier.</param>
        public bool OfflineViewExists(string sheetId)
        {
            if (sheetVizCache == null)
                return false;

            // Only the first cached document is checked, and its static assets must exist for the
            // view to render.
            var vizDocument = sheetVizCache.GetVizDocuments(sheetId).FirstOrDefault();
            if (vizDocument == null)
                return false;

            if (!serverStaticAssetCache.VersionExists(vizDocument.Version))
                return false;

            return true;
        }

        // Determines whether the request may be handled; offline view requests need a valid access key.
        bool PredictRequest(System.Net.HttpListenerContext httpListenerContext)
        {
            // Requests under /offlineview, in any letter case, are refused unless the accesskey
            // header matches; all other paths pass, and their files are limited by the folder
            // check in HandleRequest.
            if (httpListenerContext == null || httpListenerContext.Request == null || httpListenerContext.Request.Headers == null ||
                httpListenerContext.Request.Url.AbsolutePath.StartsWith("/offlineview", StringComparison.OrdinalIgnoreCase) &&
                !IsValidSecurityKey(httpListenerContext.Request.Headers.Get("accesskey")))
            {
                Log.Debug(this, "Request to {0} is blocked due to lack of needed security check", httpListenerContext.Request.Url);
                return false;
            }

            return true;
        }

        // Async method to handle static resources
        async Task HandleRequest(System.Net.HttpListenerContext httpListenerContext)
        {
            try
            {
                var uri = httpListenerContext.Request.Url;

                IFile fileContent = null;
                IFolder assetsFolder = null;

                Log.Debug(this, "HandleRequest is processing request: {0}", uri);

                if (uri.AbsolutePath.StartsWith("/offlineview", StringComparison.OrdinalIgnoreCase))
                {
                    var uriParameters = uri.ParseQueryString();
                    if (uriParameters != null && uriParameters.ContainsKey($"{SheetIdKey}"))
                    {
                        // Picks the first cached document whose asset version is present, so a
                        // view never loads without its assets.
                        var viegDocument = sheetVizCache.GetVizDocuments(uriParameters[$"{SheetIdKey}"]).Where(vizDocument => serverStaticAssetCache.VersionExists(vizDocument.Version)).FirstOrDefault();
                        fileContent = viegDocument?.File;
                        // The chosen version is kept so the asset requests that follow from the
                        // page are served from the matching folder.
                        serverStaticResourceVersion = viegDocument != null ? viegDocument.Version : -1;
                    }

                    httpListenerContext.Response.AddHeader("Cache-Control", "no-store");
                    httpListenerContext.Response.AddHeader("Cache-Control", "no-cache");
                }
                else
                {
                    assetsFolder = serverStaticAssetCache.GetAssetsFolder(serverStaticResourceVersion);
                    // The leading slash is removed so the path resolves relative to the version's
                    // asset folder.
                    fileContent = assetsFolder?.GetFile(uri.AbsolutePath.Substring(1), CreateOption.Never);
                    // Versioned assets are not expected to change, so browsers may cache them for
                    // one year.
                    httpListenerContext.Response.AddHeader("Cache-Control", "max-age=31536000");
                    var now = DateTime.Now;
                    httpListenerContext.Response.AddHeader("Date", now.ToString("R"));
                    httpListenerContext.Response.AddHeader("Expires", now.AddYears(1).ToString("R"));
                }

                // The resolved path must stay inside the assets folder, or inside the viz cache
                // folder for offline views; a path that climbs out with ".." gets an empty response.
                if (fileContent != null && IsInsideFolder(fileContent.FilePath, assetsFolder != null ? assetsFolder.FolderPath : sheetVizCache.Folder.FolderPath))
                {
                    using (var fileStream = await fileContent.OpenStream(OpenOption.ReadOnly, CancellationToken.None).ConfigureAwait(false))
                    {
                        await fileStream.CopyToAsync(httpListenerContext.Response.OutputStream).ConfigureAwait(false);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Debug(this, "HandleRequest exception: {0}", e);
            }
            finally
            {
                // The response is closed on every path, including errors and missing files; a
                // missing file yields an empty response with the default status.
                httpListenerContext.Response.Close();
            }
        }

        // Returns true if the file path resolves to a location inside the specified folder.
        static bool IsInsideFolder(string filePath, string folderPath)
        {
            // A trailing separator is added so that "/a/b" does not match a sibling such as
            // "/a/bc/file".
            var fullFolderPath = System.IO.Path.GetFullPath(folderPath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            var fullFilePath = System.IO.Path.GetFullPath(filePath);
            return fullFilePath.StartsWith(fullFolderPath, StringComparison.OrdinalIgnoreCase);
        }

        // Generate random 128 byte hex

        string GenerateRandomSecurityKey()
        {
            var provider = new System.Security.Cryptography.RNGCryptoServiceProvider();
            // 128 random bytes become a 256-character uppercase hex string.
            var accessKey = new byte[128];
            provider.GetBytes(accessKey);
            return BitConverter.ToString(accessKey).Replace("-", string.Empty);
        }

        // Verfiy security key match the correct one
        bool IsValidSecurityKey(string accessKey)
        {
            if (accessKey == null || securityKey == null)
                return false;

            var match = true;
            var index = 0;

            // Every character is compared even after a mismatch, so the time taken does not reveal
            // how many leading characters match.
            for (; index < Math.Min(securityKey.Length, accessKey.Length); index++)
            {
                if (securityKey[index] != accessKey[index])
                    match = false;
            }

            // A shorter key fails, and so does one that only matches a prefix.
            if (index < securityKey.Length)
                match = false;

            return match;
        }
    }
}
