using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Implementation of <see cref="IFileFactory"/> for interacting with files in Android assets.
    /// </summary>
    public sealed class AssetsFileFactory : IFileFactory
    {
        private readonly Context context;

        /// <summary>
        /// Constructor.  Uses the provided <see cref="Context"/> to interact with asset files.
        /// </summary>
        /// <param name="context">The Android context</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="context"/> is null</exception>
        public AssetsFileFactory(Context context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.context = context;
        }

        /// <see cref="IFileFactory.GetFile"/>
        /// <exception cref="ArgumentException">Thrown when <paramref name="filePath"/> is empty</exception>
        /// <exception cref="NotSupportedException">Thrown when <paramref name="createOption"/> is <see cref="CreateOption.IfNeeded"/></exception>
        public IFile GetFile(string filePath, CreateOption createOption)
        {
            // Null and empty paths fail differently: ArgumentNullException for null,
            // ArgumentException for empty.
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }
            if (filePath == string.Empty)
            {
                throw new ArgumentException("File Path cannot be empty.", "filePath");
            }
            // Assets are read-only, so only options that open an existing file are accepted.
            if (createOption == CreateOption.IfNeeded)
            {
                throw new NotSupportedException(string.Format("Creating an asset file is not supported: '{0}'", filePath));
            }

            // We don't have the ability to create assets as that is not supported at runtime.
            // (Asset folders can only be altered at build time.
            // Thus, return null if the asset doesn't exist.
            if (!Exists(filePath))
            {
                // A missing asset gives null rather than an exception.
                return null;
            }

            return new AssetsFile(filePath, context);
        }

        /// <summary>
        /// Determines if an asset exists at the supplied path.
        /// </summary>
        /// <param name="filePath">The asset path</param>
        /// <returns>True if <paramref name="filePath"/> exists, false otherwise</returns>
        private bool Exists(string filePath)
        {
            // A bare file name gives an empty directory, which lists the assets root.
            var fileDirectory = Path.GetDirectoryName(filePath);
            var filename = Path.GetFileName(filePath);

            // Lists the folder and matches names exactly, so the check is case-sensitive.
            return context.Assets.List(fileDirectory).Contains(filename);
        }

        /// <summary>
        /// An implementation class for an asset file.
        /// </summary>
        private sealed class AssetsFile : IFile
        {
            private readonly string filePath;
            private readonly Context context;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="filePath">The file path</param>
            /// <param name="context">The android context</param>
            public AssetsFile(string filePath, Context context)
            {
                if (filePath == null)
                {
                    throw new ArgumentNullException("filePath");
                }

                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                this.filePath = filePath;
                this.context = context;
            }

            /// <see cref="IFile.Filename"/>
            public string Filename { get { return Path.GetFileName(FilePath); } }

            /// <see cref="IFile.FilePath"/>
            public string FilePath { get { return filePath; } }

            /// <see cref="IFile.OpenStream"/>
            /// <exception cref="NotSupportedException">Thrown if <paramref name="openOption"/> is <see cref="OpenOption.ReadWrite"/></exception>
            public Task<Stream> OpenStream(OpenOption openOption, CancellationToken cancellationToken)
            {
                if (openOption == OpenOption.ReadWrite)
                {
                    throw new NotSupportedException(string.Format("Opening a read/write stream on an asset is not supported: '{0}'", filePath));
                }

                // Android assets have no async I/O methods.
                // Task.Run on the Threadpool is the best we can do.
                return Task.Run<Stream>(() => context.Assets.Open(filePath));
            }

            /// <see cref="IFile.DeleteFile"/>
            /// <exception cref="NotSupportedException">Always thrown</exception>
            public void DeleteFile()
            {
                throw new NotSupportedException(string.Format("Deleting an asset file is not supported: '{0}'", filePath));
            }

            /// <see cref="IFile.GetLastWriteTimeUtc"/>
            public DateTime GetLastWriteTimeUtc()
            {
                // Android assets can't be modified while the app is running.
                return DateTime.UtcNow;
            }
        }
    }
}
