/*
 * Exception for a failed main-frame page load. ObservableWebViewClient.HandleError creates it with
 * the error description and an Android ClientError code.
 */
using Android.Webkit;

namespace Seldavex.Mobile
{
    public class PageLoadFailException : WebViewException
    {
        public ClientError ClientError { get; private set; }
        
        public PageLoadFailException()
        {
            // -1 is stored whenever no error code is given. Every constructor except the last one
            // uses it.
            ClientError = (ClientError) (-1);
        }

        public PageLoadFailException(string message) : base(message)
        {
            ClientError = (ClientError)(-1);
        }

        public PageLoadFailException(string message, System.Exception innerException) : base(message, innerException)
        {
            ClientError = (ClientError)(-1);
        }

        public PageLoadFailException(string message, ClientError? errorCode) : base(message)
        {
            // A null errorCode, for example when OnReceivedError gets no WebResourceError, falls
            // back to the same -1.
            ClientError = errorCode ?? (ClientError) (-1);
        }

    }
}
