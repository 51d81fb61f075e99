/*
 * Drives a web-view proxy sign-in: it decides from the sequence of loaded URLs when authentication
 * has finished, and reports the outcome through a shared TaskCompletionSource. Back and Cancel act
 * differently before and after a result is set. Before, they finish the task as a back result or
 * as canceled. After SetResult, they cancel the token handed out with the result and record why.
 * ResetAuthenticationLogicSM must be called before the URL tracking is reused for a new attempt.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Seldavex.Mobile.Client;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.ViewModel
{
    public sealed class ProxyAuthenticationViewModel : IWebViewAuthViewModel
    {
        /// <summary>
        /// Counts loads of the original URI; it is only logged and does not affect the completion
        /// decision.
        /// </summary>
        int originalUriCount;
        /// <summary>
        /// Set once any URI other than the original has loaded; completion requires this to be
        /// true.
        /// </summary>
        bool nonOriginalUriLoaded;

        public Uri OriginalUri { get;  }

        private TaskCompletionSource<AuthInputResult<Uri>> TaskCompletion { get; }

        private Action backBtnHandling = () => { };
        private Action cancelBtnHandling = () => { };

        public ProxyAuthenticationViewModel(
            Uri originalUri, TaskCompletionSource<AuthInputResult<Uri>> taskCompletion)
        {
            if (originalUri == null)
                throw new ArgumentNullException("originalUri");

            if (taskCompletion == null)
                throw new ArgumentNullException("taskCompletion");


            this.OriginalUri = originalUri;
            this.TaskCompletion = taskCompletion;

            this.backBtnHandling = () => 
            {
                this.TaskCompletion.TrySetResult( new AuthInputResult<Uri>(true));
            };
            this.cancelBtnHandling = () => 
            {
                this.TaskCompletion.TrySetCanceled();
            };
        }

        private bool IsOriginalUri(Uri requestUri)
        {
            if (requestUri.Equals(this.OriginalUri))
            {
                return true;
            }
            
            return false;
        }

        public bool AuthCompleted { get; private set; }

        public void ResetAuthenticationLogicSM()
        {
            this.originalUriCount = 0;
            this.nonOriginalUriLoaded = false;
            this.AuthCompleted = false;
        }

        /// <summary>
        /// Completion is the original URI loading again after at least one other URI. Example:
        /// loading the original, then a login page, then the original returns false, false, true;
        /// after that every call returns true until ResetAuthenticationLogicSM.
        /// </summary>
        public bool IsCompletedAuthenticationUrl(Uri requestUri)
        {
            if (this.AuthCompleted)
            {
                return true;
            }

            if (!this.IsOriginalUri(requestUri))
            {
                this.nonOriginalUriLoaded = true;
                Log.Debug(this, "########### auth NOT COMPLETED with uri: {0} ###########", requestUri.AbsoluteUri);
                return false;
            }

            // requestUri == originalUri
            this.originalUriCount++;
            if (this.nonOriginalUriLoaded)
            {
                Log.Debug(this, "originalUriCount = {0}", this.originalUriCount);
                Log.Debug(this, "########### auth COMPLETED with uri: {0} ###########", requestUri.AbsoluteUri);
                this.AuthCompleted = true;
                return true;
            }

            Log.Debug(this, "########### auth NOT COMPLETED with uri: {0} ###########", requestUri.AbsoluteUri);
            return false;
        }

        /// <summary>
        /// Once the result is delivered, Back and Cancel no longer complete the task but cancel the
        /// result's token, tagging it as aborting either the server login or the whole
        /// authentication.
        /// </summary>
        public void SetResult(Uri value)
        {
            var cts = new CancellationTokenSource();
            var authResult = new AuthInputResult<Uri>(value, cts.Token);
            this.backBtnHandling = () =>
                {
                    authResult.CancellationReason = CancellationReason.AbortLoggingInToServer;
                    cts.Cancel();
                };
            this.cancelBtnHandling = () =>
                {
                    authResult.CancellationReason = CancellationReason.AbortAuthenticationProcess;
                    cts.Cancel();
                };

            this.TaskCompletion.TrySetResult(authResult);
        }

        public void SetException(Exception e)
        {
            this.TaskCompletion.TrySetException(e);
        }

        /// <summary>
        /// Runs the current handler once, then swaps in no-ops so repeated taps do nothing.
        /// </summary>
        public void Cancel()
        {
            this.cancelBtnHandling();
            this.ClearCancelAndBackHandling();
        }

        public void Back()
        {
            this.backBtnHandling();
            this.ClearCancelAndBackHandling();
        }

        private void ClearCancelAndBackHandling()
        {
            this.cancelBtnHandling = () => { };
            this.backBtnHandling = () => { };
        }

        public Uri GetOriginalUri()
        {
            return OriginalUri;
        }
    }
}
