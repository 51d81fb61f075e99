/*
 * Client exception for an unreachable server: each constructor passes the ServerNotFound error
 * code to ClientException, optionally with a message and an inner exception.
 */
namespace Seldavex.Mobile.Core
{
    using System;

    public class ClientEndpointNotFoundException : ClientException
    {
        public ClientEndpointNotFoundException()
            : base(ClientErrorCode.ServerNotFound)
        {
        }

        public ClientEndpointNotFoundException(string message)
            : base(message, ClientErrorCode.ServerNotFound)
        {
        }

        public ClientEndpointNotFoundException(string message, Exception innerException)
            : base(message, innerException, ClientErrorCode.ServerNotFound)
        {
        }
    }
}
