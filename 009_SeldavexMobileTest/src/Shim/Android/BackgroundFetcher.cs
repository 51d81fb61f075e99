/*
 * Drives a client background fetch and records what it schedules. PerformBackgroundFetch builds
 * the sheet image cache, server portal and download strategy from the saved session, with this
 * object as the downloader, and blocks until the fetch returns. The strategy then calls
 * ScheduleDownload, which starts each download on the thread pool. The query methods and
 * CancelDownloads share the two lists under the lock on downloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Test.Shims;

namespace Seldavex.Mobile.Test.Shim.Android
{
    /// <summary>
    /// Runs the client's background fetch over the saved session's cached favorites: each sheet whose cached
    /// image is not fresh is downloaded through a server portal into the sheet image cache. The sheet ids are
    /// those of the last fetch; the session state is the number of its downloads still running.
    /// </summary>
    public class BackgroundFetcher : Shims.IBackgroundFetcher, ISheetImageDownloader
    {
        readonly SheetImageCacheHelper cacheHelper;
        readonly ISlimSavedSession savedSession;
        readonly IHttpClientSessionFactory sessionFactory;
        readonly IImageFactory imageFactory;
        readonly List<string> sheetIds = new List<string>();
        readonly List<Task> downloads = new List<Task>();
        /// <summary>
        /// Replaced on each cancel so downloads scheduled afterwards are not already cancelled.
        /// </summary>
        CancellationTokenSource cancellation = new CancellationTokenSource();
        IServerPortal serverPortal;
        SheetImageCache sheetImageCache;

        public BackgroundFetcher(SheetImageCacheHelper cacheHelper, ISlimSavedSession savedSession, IHttpClientSessionFactory sessionFactory, IImageFactory imageFactory)
        {
            this.cacheHelper = cacheHelper;
            this.savedSession = savedSession;
            this.sessionFactory = sessionFactory;
            this.imageFactory = imageFactory;
        }

        public void PerformBackgroundFetch()
        {
            var connection = this.savedSession.GetSavedSession();
            var server = connection.ServerUri.Host;
            var site = connection.Site?.Identifier;
            // The same interval's time span is given to both the cache and the strategy.
            var interval = FileBasedEnrollDeviceInfoStorage.Singleton.CreateInterval(server, site);
            this.sheetImageCache = this.cacheHelper.CreateSheetImageCache(server, site, interval.ToTimeSpan);
            this.serverPortal = new ActivatedServerPortal(new HttpServerPortalFactory(this.sessionFactory.CreateClientSession(), connection, this.imageFactory).CreateServerPortal(site));
            var strategy = new CachedSheetImageDownloadStrategy(this.cacheHelper.CreatePersistentSheetImageStorage(server, site), this.sheetImageCache.GetOriginalImage,
                                                                _ => Task.FromResult<ISheetImageDownloader>(this), site, CacheFreshness.Recent, interval.ToTimeSpan);
            // Task.Run then Wait blocks the caller until DoFetch completes; downloads it scheduled
            // may still be running when this returns.
            Task.Run(() => new Client.BackgroundFetcher(strategy).DoFetch(CancellationToken.None)).Wait();
        }

        public List<string> GetSheetIds()
        {
            lock (this.downloads)
            {
                // Returns a copy so callers can read it while downloads are being added.
                return this.sheetIds.ToList();
            }
        }

        public int GetBackgroundSessionState()
        {
            lock (this.downloads)
            {
                // Counts only unfinished tasks, so a finished, faulted or cancelled download no
                // longer counts.
                return this.downloads.Count(download => !download.IsCompleted);
            }
        }

        public void ScheduleDownload(string site, string sheetImageId, DateTimeOffset? modifiedDate, TimeSpan maxAge)
        {
            var metrics = this.cacheHelper.ImageMetricsForDevice;
            var token = this.cancellation.Token;
            lock (this.downloads)
            {
                this.sheetIds.Add(sheetImageId);
                // Each download saves the fetched image under its id; the token can cancel it both
                // before it starts and inside GetSheetImage.
                this.downloads.Add(Task.Run(async () =>
                {
                    using (var image = await this.serverPortal.GetSheetImage(sheetImageId, (int)metrics.ScaleFactor, metrics.Width, metrics.Height, maxAge, modifiedDate, token))
                    {
                        this.sheetImageCache.SaveOriginalImage(sheetImageId, image);
                    }
                }, token));
            }
        }

        public Task CancelDownloads()
        {
            lock (this.downloads)
            {
                // Cancelling and clearing under the lock makes the state read zero at once, even
                // while cancelled tasks are still ending.
                this.cancellation.Cancel();
                this.cancellation = new CancellationTokenSource();
                this.sheetIds.Clear();
                this.downloads.Clear();
            }
            // Nothing is awaited; an already completed task is returned.
            return Task.FromResult(0);
        }
    }
}
