using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Brings the offline viz document of a sheet item (and its static assets) up to date, with the
    /// freshness turned into a maximum age.
    /// </summary>
    public sealed class SheetOfflineVizFetcher
    {
        private readonly ISheetOfflineVizFetchingStrategy<ISheetItem> fetchingStrategy;
        private readonly Func<CacheFreshness, TimeSpan> toTimeSpan;

        public SheetOfflineVizFetcher(ISheetOfflineVizFetchingStrategy<ISheetItem> fetchingStrategy, Func<CacheFreshness, TimeSpan> toTimeSpan)
        {
            if (fetchingStrategy == null)
                throw new ArgumentNullException(nameof(fetchingStrategy));
            if (toTimeSpan == null)
                throw new ArgumentNullException(nameof(toTimeSpan));

            this.fetchingStrategy = fetchingStrategy;
            this.toTimeSpan = toTimeSpan;
        }

        public async Task GetOfflineViz(ISheetItem item, CacheFreshness cacheFreshness, CancellationToken cancellationToken)
        {
            // Only the side effect of filling the cache is wanted, so the document is closed at once.
            using (await this.fetchingStrategy.GetOfflineVizDocument(item, this.toTimeSpan(cacheFreshness), cancellationToken).ConfigureAwait(false))
            {
            }
        }
    }
}
