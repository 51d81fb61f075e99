using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Seldavex.Mobile.Core.Logging;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Image metadata that encapsulates properties that are not sibling to the bitmap such as resize requests
    /// and an image's server update time (modified timestamp).
    /// </summary>
    public class AndroidImageMetadata
    {
        /// <summary>
        /// MinValue marks an unknown update time, so such images compare as older than any server
        /// version.
        /// </summary>
        public static AndroidImageMetadata Default()
        {
            return new AndroidImageMetadata
            {
                ServerUpdateTime = DateTimeOffset.MinValue,
                ShouldResize = false,
                ResizeWidth = 0,
                ResizeHeight = 0
            };
        }

        public static AndroidImageMetadata UpdatedAt(DateTimeOffset updatedAt)
        {
            return new AndroidImageMetadata
            {
                ServerUpdateTime = updatedAt,
                ShouldResize = false,
                ResizeWidth = 0,
                ResizeHeight = 0
            };
        }
        
        public DateTimeOffset ServerUpdateTime { get; set; }
        public bool ShouldResize { get; set; }
        public int ResizeWidth { get; set; }
        public int ResizeHeight { get; set; }
       
    }

    /// <summary>
    /// Reading/writing Metadata associated with an Image to a file on the device.
    /// </summary>
    public static class AndroidImageMetadataHelper
    {
        /// <summary>
        /// Get metadata object representing the content (as a file) relating to a path.
        /// </summary>
        /// <param name="path">Path to a file, not including .meta extension.</param>
        /// <returns>null if the file could not be found.</returns>
        public static async Task<AndroidImageMetadata> GetMetadataForPath(string path)
        {
            var platformFileFactory = new PlatformFileFactory();
            // OpenExisting is expected to yield null when no .meta file exists, which gives the
            // null return.
            IFile metaFile = platformFileFactory.GetFile(MetadataPath(path), CreateOption.Never);

            if (metaFile != null)
            {
                // Simple retry loop around very rare timing collisions
                int attempts = 0;
                const int maxAttempts = 3;
                const int millisecondDelayBetweenAttempts = 50;
                while (attempts < maxAttempts)
                {
                    try
                    {
                        return await metaFile.ReadObject<AndroidImageMetadata>().ConfigureAwait(false);
                    }
                    catch (FormatException fe)
                    {
                        // The metadata could not be read, in which case the image will show up with metadata indicating images that should be updated.
                        LogException(fe);
                        break;
                    }
                    catch (IOException ioe) when (ioe.HResult == -2147024864 /* ERROR_SHARING_VIOLATION */)
                    {
                        // It may take some time to write the metadata file, and reading can occur before the file is closed. Delay and try again.
                        LogException(ioe);
                        attempts++;
                        await Task.Delay(millisecondDelayBetweenAttempts);
                    }
                }
            }

            return null;
        }

        public static void SetMetadataForPath(AndroidImageMetadata metadata, string path)
        {
            PlatformFileFactory platformFileFactory = new PlatformFileFactory();
            // The write is blocked on, so a following read sees the file.
            platformFileFactory.GetFile(MetadataPath(path), CreateOption.IfNeeded).WriteObject(metadata).Wait();
        }

        public static void RemoveMetadataForPath(string path)
        {
            PlatformFileFactory platformFileFactory = new PlatformFileFactory();
            IFile metaFile = platformFileFactory.GetFile(MetadataPath(path), CreateOption.Never);

            if (metaFile != null)
            {
                metaFile.DeleteFile();
            }
        }

        private static string MetadataPath(string path)
        {
            // The side file is the image path plus ".meta", for example "/x/a.png" becomes
            // "/x/a.png.meta".
            return string.Format("{0}.meta", path);
        }

        private static void LogException(Exception ex, [CallerMemberName] string context = null)
        {
            var logger = Logger.Instance;
            logger.Log(nameof(AndroidImageMetadata),
                       LogLevel.Error,
                       context,
                       $"Exception: {ex}");
        }
    }
}
