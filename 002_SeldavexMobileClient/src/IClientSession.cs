using System;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Acquires a session-backed <see cref="ServerInfo"/> from a <see cref="Server"/>.
    /// </summary>
    /// <remarks>
    /// IClientSession object creation and initiation of its session is separate from the
    /// handling of credentials to acquire the server's AuthenticityToken or an OAuth token.
    /// Once the session is acquired via either token, it will be sent on every outgoing request.
    /// An acquired IClientSession must be disposed to release network resources.
    /// </remarks>
    public interface IClientSession : IDisposable
    {
        /// <summary>
        /// Suspend and resume are expected to be called as a pair.
        /// </summary>
        void SuspendSession();

        void ResumeSession();
        
        /// <summary>
        /// Sends the specified request.
        /// </summary>
        /// <typeparam name="TResult">The expected result of the request.</typeparam>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken"> The token used to cancel the request.</param>
        /// <returns></returns>
        Task<TResult> SendRequest<TResult>(IRequestMessage request, CancellationToken cancellationToken);
    }
}
