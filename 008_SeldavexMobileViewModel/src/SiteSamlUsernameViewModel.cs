/*
 * Collects a username for site SAML sign-in and completes the shared TaskCompletionSource with it.
 * At first, Back and Cancel finish the task as a back result or as canceled. Once SetResult has
 * run, they instead cancel the token carried by the result and set its CancellationReason.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.ViewModel
{
    public class SiteSamlUsernameViewModel
    {
        readonly ServerUri serverUri;
        readonly TaskCompletionSource<AuthInputResult<string>> taskCompletion;

        private Action backBtnHandling;
        private Action cancelBtnHandling;

        public SiteSamlUsernameViewModel(ServerUri serverUri, TaskCompletionSource<AuthInputResult<string>> taskCompletion)
        {
            if (serverUri == null)
                throw new ArgumentNullException("serverUri");
            if (taskCompletion == null)
                throw new ArgumentNullException("taskCompletion");

            this.serverUri = serverUri;
            this.taskCompletion = taskCompletion;

            // Handlers are never cleared, so each Back or Cancel call reruns the current one; on a
            // task that is already complete, the TrySet calls just return false.
            this.cancelBtnHandling = () => { this.taskCompletion.TrySetCanceled(); };
            this.backBtnHandling = () => { this.taskCompletion.TrySetResult(new AuthInputResult<string>(true)); };

        }

        public string ServerName { get { return serverUri.ServerDisplayName; } }

        /// <summary>
        /// Back maps to AbortLoggingInToServer and Cancel to AbortAuthenticationProcess, and
        /// whichever is pressed last sets the recorded reason.
        /// </summary>
        public void SetResult(string username)
        {
            var tokenSource = new CancellationTokenSource();
            var authResult = new AuthInputResult<string>(username, tokenSource.Token);
            this.backBtnHandling = () =>
                {
                    authResult.CancellationReason = CancellationReason.AbortLoggingInToServer;
                    tokenSource.Cancel();
                };
            this.cancelBtnHandling = () =>
                {
                    authResult.CancellationReason = CancellationReason.AbortAuthenticationProcess;
                    tokenSource.Cancel();
                };

            taskCompletion.TrySetResult(authResult);
        }

        public void SetException(Exception e)
        {
            taskCompletion.TrySetException(e);
        }

        public void Back()
        {
            backBtnHandling();
        }
        public void Cancel()
        {
            cancelBtnHandling();
        }

    }
}
