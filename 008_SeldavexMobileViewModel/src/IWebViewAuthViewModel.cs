using System;

namespace Seldavex.Mobile.ViewModel
{
    /// <summary>
    /// Viewmodel for the Login Webview.
    /// </summary>
    public interface IWebViewAuthViewModel
    {
        /// <summary>
        /// Gets the URI to which to navigate the webview upon starting login.
        /// </summary>
        Uri GetOriginalUri();

        /// <summary>
        /// Sets the login Exception.
        /// </summary>
        void SetException(Exception exception);

        /// <summary>
        /// Backs up to the previous page.
        /// </summary>
        void Back();

        /// <summary>
        /// Cancels the login process.
        /// </summary>
        void Cancel();
    }
}
