using System;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Handles downloading a file to a temp location.
    /// </summary>
    public interface ITempFileDownloader : IDisposable
    {
        /// <summary>
        /// Downloads the specified source URI to a temp file.
        /// </summary>
        /// <param name="sourceUri">The source URI.</param>
        /// <returns>The URI to the new temp file.</returns>
        Task<Uri> DownloadToTempFile(Uri sourceUri, System.Threading.CancellationToken cancellationToken);
    }
}
