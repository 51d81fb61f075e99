/*
 * Caches server static assets on disk, one folder per version under the given root, each folder
 * named by its version number. SaveAssets unzips a stream through a temporary folder into
 * version/relativePath. The other members check for, return or delete a version folder, or act on
 * the whole root at once.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
	public class ServerStaticAssetCache : IServerStaticAssetCache
	{
		#region Constructor 

		public ServerStaticAssetCache(IFolder serverStaticAssetCacheFolder)
		{
			if (serverStaticAssetCacheFolder == null)
			{
				throw new ArgumentNullException(nameof(serverStaticAssetCacheFolder));
			}

			this.serverStaticAssetCacheFolder = serverStaticAssetCacheFolder;
		}

		#endregion

		#region IServerStaticAssetCache implementation

		public bool VersionExists(long version)
		{
			return serverStaticAssetCacheFolder.FolderExists($"{version}");
		}

		/// <summary>
		/// Example: version 42 with relativePath web/img is written to root/42/web/img, while an
		/// empty relativePath writes into root/42 itself.
		/// </summary>
		public async Task SaveAssets(long version, string relativePath, Stream zippedData,
			CancellationToken cancellationToken)
		{
			if (relativePath == null)
			{
				throw new ArgumentNullException(nameof(relativePath));
			}

			if (zippedData == null)
			{
				throw new ArgumentNullException(nameof(zippedData));
			}

			cancellationToken.ThrowIfCancellationRequested();

			var baseFolder = serverStaticAssetCacheFolder.GetFolder($"{version}", CreateOption.IfNeeded);
			if (baseFolder == null)
			{
				throw new IOException($"Failed to get server static assets base folder:{version}");
			}

			var targetFolder = string.IsNullOrEmpty(relativePath)
				? baseFolder
				: baseFolder.GetFolder(relativePath, CreateOption.IfNeeded);
			if (targetFolder == null)
			{
				throw new IOException(
					$"Failed to get server static assets target folder:{Path.Combine(baseFolder.FolderPath, relativePath)}");
			}

			// Inflating into a fresh GUID-named subfolder keeps partly extracted entries out of
			// the target folder until the whole archive has been read.
			var tempFolder = targetFolder.GetFolder(Guid.NewGuid().ToString(), CreateOption.IfNeeded);
			try
			{
				using (var zipArchive = new ZipArchive(zippedData))
				{
					await zipArchive.InflateToFolder(tempFolder, cancellationToken).ConfigureAwait(false);
				}

				// The copy gets CancellationToken.None, so once extraction has finished,
				// cancelling no longer stops the assets from being placed.
				await tempFolder.CopyTo(targetFolder, CancellationToken.None);
			}
			finally
			{
				// Runs on success, failure and cancellation, so the temporary folder is removed in
				// every case.
				tempFolder.DeleteFolder();
			}
			Log.Debug(this, "Saved server static assets to path: {0}", targetFolder.FolderPath);
		}

		public Task DeleteAssets(long version, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			// The token is checked before scheduling and again by Task.Run; a missing version
			// folder is not treated as an error.
			return Task.Run(() =>
				{
					var serverVersionFolder = serverStaticAssetCacheFolder.GetFolder($"{version}", CreateOption.Never);
					serverVersionFolder?.DeleteFolder();
				},
				cancellationToken);
		}

		public IFolder GetAssetsFolder(long version)
		{
			return serverStaticAssetCacheFolder.GetFolder($"{version}", CreateOption.Never);
		}

		public void CleanupCache()
		{
			// Acts on the root folder itself, so it affects every cached version in one call,
			// unlike DeleteAssets, which targets a single version folder.
			serverStaticAssetCacheFolder.DeleteContents();
		}
		#endregion

		private IFolder serverStaticAssetCacheFolder;
	}
}
