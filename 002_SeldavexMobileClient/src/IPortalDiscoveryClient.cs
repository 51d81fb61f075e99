/*
 * Asynchronously looks up the portal connection info for a server URI, cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    public interface IPortalDiscoveryClient
    {
        Task<ServerPortalConnectionInfo> GetConnectionInfo(ServerUri serverUri, CancellationToken cancellationToken);
    }
}
