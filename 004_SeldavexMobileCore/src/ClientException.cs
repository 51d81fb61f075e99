using System;
using System.Net;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Exception thrown when server connection couldn't be established.
    /// </summary>
    public class ClientException : Exception
    {
        /// <summary>
        /// Readonly property exposing ClientErrorCode.
        /// </summary>
        public ClientErrorCode ErrorCode { get; }

        /// <summary>
        /// Constructor for ClientException class.
        /// </summary>
        public ClientException(ClientErrorCode errorCode = ClientErrorCode.Unspecified) : base()
        { 
            ErrorCode = errorCode;
            // Called after ErrorCode is set so the Data entry holds the chosen code, not the
            // default.
            SetErrorCodeInExceptionData();
        }

        /// <summary>
        /// Constructor for ClientException class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public ClientException(string message, ClientErrorCode errorCode = ClientErrorCode.Unspecified) : base(message)
        {
			ErrorCode = errorCode;
            SetErrorCodeInExceptionData();
        }

        /// <summary>
        /// Constructor for ClientException class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">An inner exception.</param>
        public ClientException(string message, System.Exception innerException, ClientErrorCode errorCode = ClientErrorCode.Unspecified)
            : base(message, innerException)
        {
			ErrorCode = errorCode;
            SetErrorCodeInExceptionData();
        }

        private void SetErrorCodeInExceptionData()
        {
            // Stored as the enum name string in Exception.Data so it survives where only Data is
            // inspected.
            Data["ErrorCode"] = ErrorCode.ToString();
        }

        /// <summary>
        /// Readonly bool property indicating whether a Client Exception should be interpreted as a failure
        /// due to any type of inability to communicate with a server. This property returns <code>true</code>
        /// when the application should assume that the encountered ClientException represents any type of
        /// temporary communications problem. Clients of this type may choose to, e.g., fault the "server not found"
        /// state of a ClientConnectionState object to a mobile client for display to the user at the next viable UI 
        /// event requesting server transaction as is the common UI idiom for this sort of situation.
        /// </summary>
        public bool IsConnectivityException
        {
            get
            {
                // True for the two connection subclasses or any ClientException wrapping a
                // WebException directly; a WebException nested deeper is not detected.
                return this is ClientEndpointNotFoundException ||
                        this is ClientConnectionFailedException ||
                        this.InnerException is WebException;
            }
        }
	}
}
