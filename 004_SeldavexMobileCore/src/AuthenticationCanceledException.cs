/*
 * Signals that authentication was cancelled. Deriving from OperationCanceledException lets
 * handlers for general cancellation catch it too.
 */
using System;

namespace Seldavex.Mobile.Core
{
    public class AuthenticationCanceledException : OperationCanceledException
    {
        public AuthenticationCanceledException() : base()
        {
        }

        public AuthenticationCanceledException(string message) : base(message)
        {
        }

        public AuthenticationCanceledException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
