/*
 * Lets an external receiver pick a site: the candidate list and a pending completion source are
 * published through an injected callback. The selection, or a user cancellation, comes back
 * through that source.
 */
namespace Seldavex.Mobile.Client
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class MessagingSiteSelector : ISiteSelector
    {
        private readonly Action<IReadOnlyList<Site>, TaskCompletionSource<AuthInputResult<Site>>> publishMessage;

        public MessagingSiteSelector(Action<IReadOnlyList<Site>, TaskCompletionSource<AuthInputResult<Site>>> publishMessage)
        {
            if (publishMessage == null)
            {
                throw new ArgumentNullException("publishMessage");
            }

            this.publishMessage = publishMessage;
        }

        public async Task<AuthInputResult<Site>> GetSite(IReadOnlyList<Site> sites, CancellationToken cancellationToken)
        {
            // A null list is rejected before anything is published, so receivers are never handed
            // null, though the list may be empty.
            if (sites == null)
            {
                throw new ArgumentNullException("sites");
            }

            var taskSource = new TaskCompletionSource<AuthInputResult<Site>>();

            using (cancellationToken.Register(() => { taskSource.TrySetCanceled(); }))
            {
                this.publishMessage(sites, taskSource);
                return await taskSource.Task.ConfigureAwait(false);
            }
        }
    }
}
