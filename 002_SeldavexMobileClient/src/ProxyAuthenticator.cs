using System;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    /*
     * How does one authenticate with proxy?  It seems the only way to get a cookie is to intercept the
     * response of an authenticated request and look for the cookie.  But if the response redirects to
     * sso.  How do we send the username & pwd?  Is username/pwd sent along with the redirect?
     */
    public static class ProxyAuthenticator
    {
        public static async Task<bool> Authenticate(Uri originalRequest, CancellationToken cancellationToken)
        {
            if (originalRequest == null)
            {
                throw new ArgumentNullException(nameof(originalRequest));
            }

            var s = originalRequest.Scheme + "://" + originalRequest.Authority;
            Uri requestUri = new Uri(s);

            cancellationToken.ThrowIfCancellationRequested();
            var taskCompletion = new TaskCompletionSource<AuthInputResult<Uri>>();
            var message = new NeedProxyAuthenticationMessage(requestUri, taskCompletion);

            // NOTE: Microsoft suggests that we register inside of a using block
            using (cancellationToken.Register(() => taskCompletion.TrySetCanceled()))
            {
                // Whoever handles the message must complete TaskCompletion, or this await never
                // ends.
                MessageManager.Singleton.Publish(message);
                AuthInputResult<Uri> result;
                try
                {
                    result = await taskCompletion.Task.ConfigureAwait(continueOnCapturedContext: false);

                    // Handle the end result(s)
                    if (result.IsCancelledByUser)
                    {
                        // Turned into OperationCanceledException so the handler maps it to
                        // ClientException.
                        throw new OperationCanceledException("User canceled.");
                    }
                    cancellationToken.ThrowIfCancellationRequested();
                }
                finally
                {
                    // Regardless, we need to dismiss the dialog.
                    MessageManager.Singleton.Publish(DismissProxyAuthenticationMessage.Singleton);
                }

                // True only when the result equals the origin that was sent in the prompt.
                return requestUri.Equals(result.Result);
            }
        }

    }
}
