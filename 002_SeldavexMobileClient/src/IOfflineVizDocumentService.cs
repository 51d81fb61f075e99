/*
 * Fetches offline-viewing data from a server: a sheet's offline document sized by scale factor and
 * screen width and height, and static asset streams by path.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public interface IOfflineVizDocumentService
    {
        Task<OfflineVizDocument> GetOfflineVizDocument(ServerInfo serverInfo, ISheetItem sheetItem, int  scaleFactor, int screenWidth, int screenHeight, CancellationToken cancellationToken);
        Task<Stream> GetServerStaticAssets(ServerInfo serverInfo, string path, CancellationToken cancellationToken);
    }
}
