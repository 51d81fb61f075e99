/*
 * Schedules background downloads of sheet images for cached sheet items whose cached image is not
 * fresh enough, and returns how many were scheduled. DownloadSheetImages loads items from
 * persistent storage and replaces each workbook by its worksheets. It then obtains one downloader
 * and, for every worksheet, lets DownloadSheetImageIfFresh decide whether to schedule it. The
 * freshness level and its TimeSpan mapping are fixed at construction.
 */
namespace Seldavex.Mobile.Core
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Domain;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Threading.Tasks;

    public class CachedSheetImageDownloadStrategy : IBackgroundSheetImageDownloadStrategy
    {
        private readonly IPersistentSheetItemStorage persistentSheetItemStorage;
        private readonly GetImage getImageFunc;
        private readonly Func<CancellationToken, Task<ISheetImageDownloader>> createSheetImageDownloader;
        private readonly string siteIdentifier;
        private readonly CacheFreshness sheetImageFreshness;
        private readonly Func<CacheFreshness, TimeSpan> toTimeSpan;

        /// <summary>
        /// The freshness level is an enum and needs no null check; every other argument must be
        /// non-null.
        /// </summary>
        public CachedSheetImageDownloadStrategy(IPersistentSheetItemStorage persistentSheetItemStorage, GetImage getImageFunc, Func<CancellationToken, Task<ISheetImageDownloader>> createSheetImageDownloader, string siteIdentifier, CacheFreshness sheetImageFreshness, Func<CacheFreshness, TimeSpan> toTimeSpan)
        {
            if (persistentSheetItemStorage == null) throw new ArgumentNullException(nameof(persistentSheetItemStorage));
            if (getImageFunc == null) throw new ArgumentNullException(nameof(getImageFunc));
            if (createSheetImageDownloader == null) throw new ArgumentNullException(nameof(createSheetImageDownloader));
            if (siteIdentifier == null) throw new ArgumentNullException(nameof(siteIdentifier));
            if (toTimeSpan == null) throw new ArgumentNullException(nameof(toTimeSpan));
            this.sheetImageFreshness = sheetImageFreshness;
            this.persistentSheetItemStorage = persistentSheetItemStorage;
            this.getImageFunc = getImageFunc;
            this.createSheetImageDownloader = createSheetImageDownloader;
            this.siteIdentifier = siteIdentifier;
            this.sheetImageFreshness = sheetImageFreshness;
            this.toTimeSpan = toTimeSpan;
        }

        public Task<int> DownloadSheetImages(CancellationToken cancellationToken)
        {
            // Using ties a cancellation source to the pipeline's lifetime: it is cancelled when
            // the pipeline completes, fails or is unsubscribed, including through the token given
            // to ToTask.
            return Observable.Using(
                              () => new CancellationDisposable(),
                              factoryCancellation =>
                              {
                                  // Only one level is expanded: a workbook's children are emitted
                                  // as they are, and the workbook itself is never scheduled.
                                  var sheetItems = GetSheetItems()
                                                                  .SelectMany(primarySheetItem => primarySheetItem.IsWorkbook ? GetSheetItems(primarySheetItem.Id) : Observable.Return(primarySheetItem));

                                  // StartAsync starts at once and caches its result, so all items
                                  // share one downloader and its creation runs alongside the
                                  // loading of items.
                                  var sheetImageDownloaderFactory = Observable.StartAsync(
                                      async () =>
                                      {
                                          var sheetImageDownloader = await this.createSheetImageDownloader(factoryCancellation.Token);
                                          // Stops here if the pipeline was torn down while the
                                          // downloader was being created.
                                          factoryCancellation.Token.ThrowIfCancellationRequested();
                                          // Pending downloads are cancelled once, before any item
                                          // is scheduled.
                                          await sheetImageDownloader.CancelDownloads();
                                          return sheetImageDownloader;
                                      });

                                  // Each scheduled item counts 1 and each skipped item 0, and Sum
                                  // gives 0 for an empty cache. Example: one worksheet plus a
                                  // workbook of three worksheets, two of the four fresh, gives 2.
                                  return sheetItems.SelectMany(sheetItem => sheetImageDownloaderFactory.Select(sheetImageDownloader =>
                                  {
                                      if (!this.DownloadSheetImageIfFresh(sheetImageDownloader, sheetItem))
                                      {
                                          return 0;
                                      }

                                      return 1;
                                  })).Sum();
                              }).ToTask(cancellationToken);
        }

        /// <summary>
        /// Returns all worksheets and workbooks from cache; if given workbook ID, returns all worksheets in workbook.
        /// </summary>
        private IObservable<ISheetItem> GetSheetItems(string childId = null)
        {
            // FromAsync passes a token that is cancelled on unsubscribe; a null list yields no
            // items rather than an error.
            return Observable.FromAsync(cancellationToken =>
                 {
                     return this.persistentSheetItemStorage.GetSheetItems(cancellationToken, childId);
                 })
                             .Where(sheetItems => sheetItems != null)
                             .SelectMany(sheetItems => sheetItems.ToObservable());
        }

        /// <summary>
        /// Returns false and schedules nothing when a cached image meets the freshness level;
        /// otherwise schedules a download and returns true.
        /// </summary>
        private bool DownloadSheetImageIfFresh(ISheetImageDownloader sheetImageDownloader, ISheetItem sheetItem)
        {
            using (var freshImage = this.getImageFunc(sheetItem.Id, this.sheetImageFreshness))
            {
                if (freshImage != null)
                {
                    return false;
                }
            }

            // Any cached image, however old, supplies its server update time; without one, null is
            // passed.
            using (var image = this.getImageFunc(sheetItem.Id))
            {
                sheetImageDownloader.ScheduleDownload(
                    this.siteIdentifier,
                    sheetItem.Id,
                    image?.ServerUpdateTime,
                    this.toTimeSpan(this.sheetImageFreshness));

                // true indicates that we are downloading a new image or refreshing an old image
                return true;
            }
        }
    }
}
