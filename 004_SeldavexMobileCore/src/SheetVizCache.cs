/*
 * Stores offline viz documents on disk as root/sheet{id}/{version}.document, with one folder per
 * sheet and one file per version. SaveVizDocument writes through a temporary file in the sheet
 * folder. The readers return VizDocument pairs of file and version, and the delete methods remove
 * one version file, a whole sheet folder or everything under the root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
	public class SheetVizCache : ISheetVizCache
	{
		private readonly IFolder sheetVizDocumentCacheFolder;

		/// <summary>
		/// Example: sheet id 17 and version 3 give the path sheet17/3.document under the root
		/// folder.
		/// </summary>
		private const string SheetDocumentFolderNameTemplate = "sheet{0}";
		private const string SheetDocumentFileNameTemplate = "{0}.document";

		public SheetVizCache(IFolder sheetVizDocumentCacheFolder)
		{
			if (sheetVizDocumentCacheFolder == null)
			{
				throw new ArgumentNullException(nameof(sheetVizDocumentCacheFolder));
			}

			this.sheetVizDocumentCacheFolder = sheetVizDocumentCacheFolder;
		}

		public IFolder Folder => sheetVizDocumentCacheFolder;

		/// <summary>
		/// Creates the sheet folder if needed. The input stream is read once, into the temp file,
		/// and only then copied over the version file, so an existing version file is not opened
		/// until the whole input has been read.
		/// </summary>
		public async Task SaveVizDocument(string sheetId, long version, Stream document,
			CancellationToken cancellationToken)
		{
			if (sheetId == null)
			{
				throw new ArgumentNullException(nameof(sheetId));
			}

			if (document == null)
			{
				throw new ArgumentNullException(nameof(document));
			}

			cancellationToken.ThrowIfCancellationRequested();

			// get (create if needed) the directory for this sheet's cached offline vizes
			var folderName = string.Format(SheetDocumentFolderNameTemplate, sheetId);
			var folder = sheetVizDocumentCacheFolder.GetFolder(folderName, CreateOption.IfNeeded);
			if (folder == null)
			{
				throw new IOException($"Document folder {folderName} does not exist.");
			}

			// create the destination file in a temporary location
			var tempFileName = Guid.NewGuid().ToString();
			var tempFile = folder.GetFile(tempFileName, CreateOption.IfNeeded);
			if (tempFile == null)
			{
				throw new FileNotFoundException($"Temp file {tempFileName} does not exist.");
			}

			// This stream is disposed before the temp file is reopened for reading below.
			using (var fileStream = await tempFile.OpenStream(OpenOption.ReadWrite, cancellationToken).ConfigureAwait(false))
			{
				await document.CopyToAsync(fileStream).ConfigureAwait(false);
			}

			// From here on the temp file is deleted whether the copy succeeds, fails or is
			// cancelled.
			try
			{
				// name the document file after the version (eg filename "0.document", "1.document", ...)
				var filename = string.Format(SheetDocumentFileNameTemplate, version);
				// An existing file for the same version is reused. Its length is set to the new
				// document's length after the copy.
				var file = folder.GetFile(filename, CreateOption.IfNeeded);
				if (file == null)
				{
					throw new FileNotFoundException($"Document file {filename} does not exist.");
				}

				// Last cancellation point; once the copy starts it runs to the end, since
				// CopyToAsync is given no token.
				cancellationToken.ThrowIfCancellationRequested();

				// then copy it from temp to its real location
				using (var fileStream = await file.OpenStream(OpenOption.ReadWrite, cancellationToken).ConfigureAwait(false))
				{
					using (var readStream = await tempFile.OpenStream(OpenOption.ReadOnly, cancellationToken).ConfigureAwait(false))
					{
						await readStream.CopyToAsync(fileStream).ConfigureAwait(false);
						// Truncates at the end of the new content, so if an older document for
						// this version was longer, its trailing bytes are removed.
						fileStream.SetLength(fileStream.Position);
					}
				}
				
				Log.Debug(this, "Saved viz offline document to path: {0}", file.FilePath);
			}
			finally
			{
				tempFile.DeleteFile();
			}
		}

		/// <summary>
		/// The work is synchronous and wrapped in a completed task; the result is null when either
		/// the sheet folder or the version file is missing.
		/// </summary>
		public Task<VizDocument> GetVizDocumentVersion(
			string sheetId, long version, CancellationToken cancellationToken)
		{
			if (sheetId == null)
			{
				throw new ArgumentNullException(nameof(sheetId));
			}

			cancellationToken.ThrowIfCancellationRequested();

			var folder = sheetVizDocumentCacheFolder.GetFolder(
				string.Format(SheetDocumentFolderNameTemplate, sheetId), CreateOption.Never);
			var file = folder?.GetFile(string.Format(SheetDocumentFileNameTemplate, version), CreateOption.Never);

			return Task.FromResult(file != null ? new VizDocument(file, version) : null);
		}

		public IEnumerable<VizDocument> GetVizDocuments(string sheetId)
		{
			if (sheetId == null)
			{
				throw new ArgumentNullException(nameof(sheetId));
			}

			var folder = sheetVizDocumentCacheFolder.GetFolder(
				string.Format(SheetDocumentFolderNameTemplate, sheetId), CreateOption.Never);
			if (folder == null)
			{
				return Enumerable.Empty<VizDocument>();
			}

			// Lists the .document files, parses each name as a long and orders them numerically,
			// newest first, so 12.document comes before 3.document. The query is deferred, so a
			// name that is not a number makes Convert.ToInt64 throw a FormatException only during
			// enumeration.
			return folder.GetFiles(false, string.Format(SheetDocumentFileNameTemplate, "*"))
						 .Select(file => Path.GetFileNameWithoutExtension(file.FilePath))
						 .Select(filename => Convert.ToInt64(filename))
						 .OrderByDescending(serverVersion => serverVersion)
						 .Select(serverVersion => new VizDocument(
									 folder.GetFile(string.Format(SheetDocumentFileNameTemplate, serverVersion), CreateOption.Never),
									 serverVersion));
		}

		public async Task DeleteVizDocumentVersion(string sheetId, long version,
			CancellationToken cancellationToken)
		{
			if (sheetId == null)
			{
				throw new ArgumentNullException(nameof(sheetId));
			}

			// Only the version file is deleted; the sheet folder stays, even when it becomes
			// empty.
			var vizDocument = await GetVizDocumentVersion(sheetId, version, cancellationToken);
			if (vizDocument != null && vizDocument.File != null)
			{
				cancellationToken.ThrowIfCancellationRequested();
				vizDocument.File.DeleteFile();
			}
		}

		public Task DeleteVizDocuments(string sheetId, CancellationToken cancellationToken)
		{
			if (sheetId == null)
			{
				throw new ArgumentNullException(nameof(sheetId));
			}

			cancellationToken.ThrowIfCancellationRequested();

			// If the token is cancelled before the task starts, Task.Run returns a cancelled task
			// and nothing is deleted; a missing sheet folder is not an error.
			return Task.Run(() =>
				{
					var sheetFolder = sheetVizDocumentCacheFolder.GetFolder(
						string.Format(SheetDocumentFolderNameTemplate, sheetId), CreateOption.Never);
					if (sheetFolder != null)
					{
						sheetFolder.DeleteFolder();
					}
				},
				cancellationToken);
		}

		public void CleanupCache()
		{
			// Acts on the root folder, so it affects every sheet's documents at once, unlike
			// DeleteVizDocuments, which targets a single sheet folder.
			sheetVizDocumentCacheFolder.DeleteContents();
		}
	}
}
