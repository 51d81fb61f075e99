/*
 * Carries the URI that needs proxy sign-in and a completion source. The receiver of the message
 * completes that source with the user's result, and the publisher awaits it.
 */
using System;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Client
{
    public sealed class NeedProxyAuthenticationMessage
    {
        public Uri OriginalUri { get; }

        public TaskCompletionSource<AuthInputResult<Uri>> TaskCompletion { get; }

        public NeedProxyAuthenticationMessage(Uri originalUri, TaskCompletionSource<AuthInputResult<Uri>> taskCompletion)
        {
            OriginalUri = originalUri;
            TaskCompletion = taskCompletion;
        }
    }
}
