/*
 * Defines a ClientException whose constructors all set ClientErrorCode.AuthenticationFailed. Any
 * message and inner exception are passed on to the base class, so callers can catch authentication
 * failures either by type or by error code.
 */
namespace Seldavex.Mobile.Core
{
    using System;

    public class AuthenticationFailureException : ClientException
    {
        #region Constructors

        public AuthenticationFailureException()
            : base(ClientErrorCode.AuthenticationFailed)
        {
        }

        public AuthenticationFailureException(string message)
            : base(message, ClientErrorCode.AuthenticationFailed)
        {
        }

        public AuthenticationFailureException(string message, Exception innerException)
            : base(message, innerException, ClientErrorCode.AuthenticationFailed)
        {
        }

        #endregion
    }
}
