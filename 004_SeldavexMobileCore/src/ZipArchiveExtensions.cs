/*
 * Extracts a zip archive into an IFolder entry by entry, creating folders and files as needed and
 * rejecting any entry whose path would leave the target folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
	public static class ZipArchiveExtensions
	{
		public static async Task InflateToFolder(this ZipArchive zipArchive, IFolder rootFolder,
			CancellationToken cancellationToken)
		{
			if (zipArchive == null)
			{
				throw new ArgumentNullException(nameof(zipArchive));
			}

			if (rootFolder == null)
			{
				throw new ArgumentNullException(nameof(rootFolder));
			}

			foreach (var entry in zipArchive.Entries)
			{
				cancellationToken.ThrowIfCancellationRequested();

				// The check runs before any folder is created for this entry, so a rejected entry
				// creates nothing, while entries extracted earlier stay in place.
				if (!IsContainedEntryPath(entry.FullName))
				{
					throw new IOException($"Zip entry path is outside the target folder: {entry.FullName}");
				}

				var parentFolderName = Path.GetDirectoryName(entry.FullName);
				var parentFolder = rootFolder.GetFolder(parentFolderName, CreateOption.IfNeeded);
				if (parentFolder == null)
				{
					throw new IOException($"Failed to create folder: {Path.Combine(rootFolder.FolderPath, parentFolderName)}");
				}

				// Directory entries such as img/ have an empty file name and only get their
				// folder; an entry img/logo.png creates folder img and file logo.png.
				var filename = Path.GetFileName(entry.FullName);
				if (filename != string.Empty)
				{
					var file = parentFolder.GetFile(filename, CreateOption.IfNeeded);
					if (file == null)
					{
						throw new FileNotFoundException($"Failed to create target file: {Path.Combine(parentFolder.FolderPath, filename)}");
					}

					using (var entryStream = entry.Open())
					{
						using (var fileStream = await file.OpenStream(OpenOption.ReadWrite, cancellationToken).ConfigureAwait(false))
						{
							await entryStream.CopyToAsync(fileStream).ConfigureAwait(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rejects rooted paths and any segment exactly equal to .., splitting on either slash; a
		/// name such as a..b passes, and an empty name counts as contained.
		/// </summary>
		private static bool IsContainedEntryPath(string entryName)
		{
			if (string.IsNullOrEmpty(entryName))
			{
				return true;
			}

			if (Path.IsPathRooted(entryName))
			{
				return false;
			}

			return !entryName.Split('/', '\\').Any(segment => segment == "..");
		}
	}
}
