/*
 * Per-version cache of server static assets: assets are saved from a zipped stream under a
 * relative path, checked, located as a folder, deleted or cleaned up by version.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
    public interface IServerStaticAssetCache
    {
        bool VersionExists(long version);

        Task SaveAssets(long version, string relativePath, Stream zippedData, CancellationToken cancellationToken);

        Task DeleteAssets(long version, CancellationToken cancellationToken);

        IFolder GetAssetsFolder(long version);

        void CleanupCache();
    }
}
