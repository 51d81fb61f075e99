using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Provides locally originating credentials (username and password)
    /// </summary>
    public interface ILocalCredentialSource
    {
        /// <summary>
        /// Obtains credentials from whatever source is available.
        /// </summary>
        /// <param name="cancellationToken">The 'cancellation token' to use to cancel this request if needed.</param>
        /// <param name="username">If present, overrides any specified username.</param>
        /// <returns>Task containing the input result.</returns>
        Task<AuthInputResult<LocalCredentials>> GetCredentials(CancellationToken cancellationToken, string username = null);

        /// <summary>
        /// Saves the cache credentials
        /// </summary>
        void SaveCredentials(LocalCredentials credentials);

        /// <summary>
        /// Invalidates the cached credentials so the next GetCredentials cannot reuse them.
        /// </summary>
        void InvalidateCredentials();  
    }
}
