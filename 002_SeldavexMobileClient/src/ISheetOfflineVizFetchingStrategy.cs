using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Fetches static offline viz assets using server portal
    /// </summary>
    /// <typeparam name="IItem">Type of the ISheetItem for which this applies</typeparam>
    /// <remarks>
    /// This strategy is not expected to cache, just fetch the requested information. The caller will be responsible
    /// for caching. Note that these operations are expected to typically take longer than typical server requests so it 
    /// will be up to the caller to set the appropriate TimeSpans for fetching to take that into account.
    /// </remarks>
    public interface ISheetOfflineVizFetchingStrategy<IItem>
    {
        /// <summary>
        /// Fetch the OfflineVizDocument that represents the viz/sheet described by the item argument.
        /// </summary>
        /// <param name="item">The ISheetItem in the viz.</param>
        /// <param name="maxAge"> Controls expiration date of entries if we are fetching from servers.
        /// Note if offline this timespan will be checked to ensure nodata is offered if the server contains stale data</param>
        /// <param name="cancellationToken"> The token used to cancel the request.</param>
        /// <returns> OfflineVizDocument.</returns>
        Task<OfflineVizDocument> GetOfflineVizDocument(ISheetItem item, System.TimeSpan maxAge, CancellationToken cancellationToken);

        /// <summary>
        /// Fetch a stream for the static asset specified in the path argument.
        /// 
        /// These assets are not expected to change between workbook versions so there is no view-specific
        /// information needed. However, the workbook version is needed in order to configure the targetted
        /// server directory version for assets.
        /// </summary>
        /// <param name="path">The path within the servers web appliation folder for the static asset.</param>
        /// <param name="serverStaticAssetVersion"> The version of the assets that should be returned. Note that versions never regress.
        /// I.e. they are treated as the latest version in cases where the server has upgraded (as it will continue to provide older assets
        /// until a client requests the new version). As such the supplied version can be for the targeted workbook version. </param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<Stream> GetServerStaticAssets(string path, long serverStaticAssetVersion, CancellationToken cancellationToken);
    }
}
