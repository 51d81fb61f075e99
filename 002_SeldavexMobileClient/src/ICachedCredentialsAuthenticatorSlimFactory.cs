/*
 * Exposes one operation: asynchronously clearing cached credentials stored for a server URI.
 */
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Creates IAuthenticatorSlim
    /// </summary>
    public interface ICachedCredentialsAuthenticatorSlimFactory
    {
        Task ClearCredentials(ServerUri serverUri);
    }
}
