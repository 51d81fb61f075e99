/*
 * Exception for HTTP error responses received by a WebView.
 * ObservableWebViewClient.OnReceivedHttpError wraps it in an error WebViewLoadNotification
 * together with the failing request and response.
 */
using System;
using Android.Webkit;

namespace Seldavex.Mobile
{
    public class HttpErrorException : WebViewException
    {
        public HttpErrorException()
        {
        }

        public HttpErrorException(string message) : base(message)
        {
        }

        public HttpErrorException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The message is the response's reason phrase. A null response gives a null message, so
        /// Exception supplies its default message.
        /// </summary>
        public HttpErrorException(IWebResourceRequest request, WebResourceResponse errorResponse) : base(errorResponse?.ReasonPhrase)
        {
            WebResourceRequest = request;
            WebResourceResponse = errorResponse;
        }
        
        public IWebResourceRequest WebResourceRequest { get; private set; }
        public WebResourceResponse WebResourceResponse { get; private set; }
    }
}
