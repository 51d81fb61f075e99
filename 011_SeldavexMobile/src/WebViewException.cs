/*
 * Base type for the HTTP, SSL and page-load failures that a WebViewLoadNotification carries.
 */
using System;

namespace Seldavex.Mobile
{
    public class WebViewException : Exception
    {
        public WebViewException()
        {
        }

        public WebViewException(string message) : base(message)
        {
        }

        public WebViewException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
