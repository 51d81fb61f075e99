/*
 * Runs one background fetch by passing the token to the injected sheet image download strategy and
 * returning its count. A directory-not-found failure becomes -1, so callers can tell it apart from
 * a real count.
 */
using Seldavex.Mobile.Core;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    public class BackgroundFetcher : IBackgroundFetcher
    {
        readonly IBackgroundSheetImageDownloadStrategy sheetImageDownloadStrategy;

        public BackgroundFetcher(IBackgroundSheetImageDownloadStrategy sheetImageDownloadStrategy)
        {
            if (sheetImageDownloadStrategy == null)
                throw new ArgumentNullException(nameof(sheetImageDownloadStrategy));

            this.sheetImageDownloadStrategy = sheetImageDownloadStrategy;
        }

        public async Task<int> DoFetch(CancellationToken cancellationToken)
        {
            // Stops before any download starts if cancellation was already requested.
            cancellationToken.ThrowIfCancellationRequested();

            var resultCount = 0;
            try
            {
                resultCount = await sheetImageDownloadStrategy.DownloadSheetImages(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e) when(e.IsDirectoryNotFoundException())
            {
                resultCount = -1;
            }

            return resultCount;
        }
    }
}
