/*
 * Obtains local credentials by handing a username and a pending completion source to an injected
 * publish callback, then waiting until some receiver completes, faults or cancels that source.
 * Cancelling the caller's token cancels the wait, and invalidating or saving credentials does
 * nothing here.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class MessagingLocalCredentialSource : ILocalCredentialSource
    {
        private readonly Action<string, TaskCompletionSource<AuthInputResult<LocalCredentials>>> publishMessage;

        public MessagingLocalCredentialSource(Action<string, TaskCompletionSource<AuthInputResult<LocalCredentials>>> publishMessage)
        {
            if (publishMessage == null)
            {
                throw new ArgumentNullException("publishMessage");
            }

            this.publishMessage = publishMessage;
        }

        public async Task<AuthInputResult<LocalCredentials>> GetCredentials(CancellationToken cancellationToken, string username)
        {
            var taskSource = new TaskCompletionSource<AuthInputResult<LocalCredentials>>();

            // The registration is disposed once the await finishes, so a token cancelled later no
            // longer touches this completion source.
            using (cancellationToken.Register(() => { taskSource.TrySetCanceled(); }))
            {
                this.publishMessage(username, taskSource);
                return await taskSource.Task.ConfigureAwait(false);
            }
        }

        public void InvalidateCredentials()
        {
        }

        public void SaveCredentials(LocalCredentials credentials)
        {
        }
    }
}
