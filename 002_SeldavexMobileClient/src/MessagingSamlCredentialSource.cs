/*
 * Gets a SAML authentication URL by publishing the pre-authentication URL with a pending
 * completion source through an injected callback, then awaiting whatever result a receiver sets on
 * it. Invalidation is forwarded to a second injected delegate for the given server URI. Both
 * delegates are required at construction.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class MessagingSamlCredentialSource : ISamlCredentialSource
    {
        private readonly Action<Uri, TaskCompletionSource<AuthInputResult<Uri>>> publishMessage;

        private readonly Func<Uri, Task> invalidateSamlCredentials;

        public MessagingSamlCredentialSource(
            Action<Uri, TaskCompletionSource<AuthInputResult<Uri>>> publishMessage,
            Func<Uri, Task> invalidateSamlCredentials)
        {
            if (publishMessage == null)
            {
                throw new ArgumentNullException("publishMessage");
            }

            if (invalidateSamlCredentials == null)
            {
                throw new ArgumentNullException("invalidateSamlCredentials");
            }

            this.publishMessage = publishMessage;
            this.invalidateSamlCredentials = invalidateSamlCredentials;
        }

        public async Task<AuthInputResult<Uri>> GetAuthenticationUrl(Uri samlPreAuthenticationUrl, CancellationToken cancellationToken)
        {
            var taskSource = new TaskCompletionSource<AuthInputResult<Uri>>();

            // If the token is cancelled before a receiver answers, TrySetCanceled makes the await
            // throw OperationCanceledException. The Try form avoids an exception when the receiver
            // has already completed the source.
            using (cancellationToken.Register(() => { taskSource.TrySetCanceled(); }))
            {
                this.publishMessage(samlPreAuthenticationUrl, taskSource);
                return await taskSource.Task.ConfigureAwait(false);
            }
        }

        public async Task InvalidateSamlCredentials(Uri serverUri)
        {
            await this.invalidateSamlCredentials(serverUri);
        }
    }
}
