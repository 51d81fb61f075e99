using Android.Content;
using Android.Util;
using Android.Webkit;

namespace Seldavex.Mobile.Core
{
    // Device-dependent utility methods for Androids webview
    public static class WebViewUtilities
    {
        /// <summary>
        /// Asks a webview for its user agent and hands it to <see cref="UserAgentParser"/>.
        /// </summary>
        /// <returns>An empty string</returns>
        public static string UpdateUserAgentString()
        {
            try {
                // A throwaway WebView is built only to read navigator.userAgent; JavaScript must
                // be on for the evaluation to run. WebView construction has to happen on the UI
                // thread.
                new global::Android.Webkit.WebView(DeviceAttributes.ApplicationContext)
                    {Settings = {JavaScriptEnabled = true}}
                    .EvaluateJavascript("navigator.userAgent", new UserAgentParser());                    
            }
            catch (Java.Lang.Exception exception)
            {
                // Failure is only logged, and the user agent stays as it was.
                Log.Error(typeof(WebViewUtilities).ToString(), "Unable to update user agent: {0}", exception);
            }

            // The agent arrives later through the callback, so nothing useful can be returned
            // here.
            return "";
        }
    }
}
