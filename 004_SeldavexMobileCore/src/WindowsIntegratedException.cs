/*
 * A ClientException whose three constructors all set ClientErrorCode.Unspecified and differ only
 * in message and inner exception.
 */
using System;

namespace Seldavex.Mobile.Core
{
    public class WindowsIntegratedException : ClientException
    {
        public WindowsIntegratedException() : base(ClientErrorCode.Unspecified)
        {
        }

        public WindowsIntegratedException(string message)
            : base(message, ClientErrorCode.Unspecified)
        {
        }

        public WindowsIntegratedException(string message, Exception innerException)
            : base(message, innerException, ClientErrorCode.Unspecified)
        {
        }
    }
}
