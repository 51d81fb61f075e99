/*
 * Exception for an SSL error reported to a WebView. ObservableWebViewClient.OnReceivedSslError
 * sends it as an error notification and then cancels the request.
 */
using Android.Net.Http;

namespace Seldavex.Mobile
{
    public class SslErrorException : WebViewException
    {
        public SslErrorException()
        {
        }

        public SslErrorException(string message) : base(message)
        {
        }

        public SslErrorException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The message is the SslError's ToString() text. A null sslError leaves both the message
        /// and the property null.
        /// </summary>
        public SslErrorException(SslError sslError) : base(sslError?.ToString())
        {
            SslError = sslError;
        }

        public SslError SslError { get; private set; }
    }
}
