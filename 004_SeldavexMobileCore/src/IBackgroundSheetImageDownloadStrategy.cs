/*
 * Background download of sheet images, returning an integer and accepting a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
    public interface IBackgroundSheetImageDownloadStrategy
    {
        Task<int> DownloadSheetImages(CancellationToken cancellationToken);
    }
}
