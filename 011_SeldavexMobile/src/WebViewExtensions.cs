/*
 * Turns Android's callback-based WebView.EvaluateJavascript into an awaitable Task<string>. A
 * JavaScriptResult callback completes a TaskCompletionSource, and the returned task can be
 * cancelled through the caller's token. Android requires the call to be made on the thread that
 * owns the WebView.
 */
using System;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Android.Webkit;
using Java.Lang;

namespace Seldavex.Mobile
{
    public static class WebViewExtensions
    {
        public static Task<string> EvaluateJavaScriptAsync(this WebView webView, string javaScript, CancellationTokenSource cancellationTokenSource)
        {
            if (webView == null) {
                throw new ArgumentNullException("webView");
            }
            if (javaScript == null) {
                throw new ArgumentNullException("javaScript");
            }
            if (cancellationTokenSource == null) {
                throw new ArgumentNullException("cancellationTokenSource");
            }

            var taskCompletionSource = new TaskCompletionSource<string>();
            webView.EvaluateJavascript(javaScript, new JavaScriptResult(taskCompletionSource));
            // Cancelling the token ends only the returned task. The script keeps running, and its
            // later result goes to the TaskCompletionSource with no effect on the returned task.
            return taskCompletionSource.Task.ToObservable().ToTask(cancellationTokenSource.Token);
        }

        private class JavaScriptResult : Java.Lang.Object, IValueCallback
        {
            private TaskCompletionSource<string> tcs;

            public JavaScriptResult(TaskCompletionSource<string> tcs) {
                this.tcs = tcs;
            }

            public void OnReceiveValue(Java.Lang.Object result) {
                // Android passes the script's value as a JSON-encoded string. Any other value,
                // including a null one, produces the literal text "null".
                if (result is Java.Lang.String) {
                    string r = result.ToString();
                    // TrySetResult ignores any later callback for the same evaluation instead of
                    // throwing.
                    tcs.TrySetResult(r);
                }
                else
                {
                    tcs.TrySetResult("null");
                }
            }
        }
    }
}
