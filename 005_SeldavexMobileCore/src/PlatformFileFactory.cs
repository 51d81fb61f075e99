/*
 * Resolves file paths to IFile objects backed by the local file system. When the path is missing
 * and the create option allows it, an empty file is created first. The returned nested file holds
 * only the path, so each open, delete or timestamp call reaches the disk at the moment it is made.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
    public sealed class PlatformFileFactory : IFileFactory
    {
        public IFile GetFile(string filePath, CreateOption createOption)
        {
            if (filePath == null)
                throw new ArgumentNullException(nameof(filePath));
            if (filePath == string.Empty)
                throw new ArgumentException("File Path cannot be empty.", nameof(filePath));

            if (!File.Exists(filePath))
            {
                // With CreateOption.Never, a missing file yields null rather than an exception.
                if (createOption == CreateOption.Never)
                    return null;

                // OpenOrCreate with write access creates a zero-length file. Disposing the stream
                // at once releases the handle so later opens are not blocked.
                File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite).Dispose();
            }

            return new PlatformFile(filePath);
        }

        sealed class PlatformFile: IFile
        {
            readonly string filePath;
            readonly string filename;

            public PlatformFile(string filePath)
            {
                this.filePath = filePath;
                // The name is taken once here, so "docs/a.txt" gives "a.txt".
                filename = Path.GetFileName(filePath);
            }

            public string Filename
            {
                get { return filename; }
            }
            public string FilePath
            {
                get { return filePath; }
            }

            public Task<Stream> OpenStream(OpenOption openOption, CancellationToken cancellationToken)
            {
                // OpenOption.ReadOnly opens for reading only; any other option opens an existing file
                // for read and write. Opening runs on the thread pool.
                return Task.Run<Stream>(() => openOption == OpenOption.ReadOnly ? File.OpenRead(filePath) : File.Open(filePath, FileMode.Open, FileAccess.ReadWrite));
            }

            public void DeleteFile()
            {
                File.Delete(FilePath);
            }

            public DateTime GetLastWriteTimeUtc()
            {
                return File.GetLastWriteTimeUtc(FilePath);
            }
        }
    }
}
