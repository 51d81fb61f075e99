/*
 * Carries the socket client of a newly received connection to handlers of the listener's
 * ConnectionReceived event, such as TestActionServer.HandleConnection.
 */
using System;
namespace Seldavex.Mobile.Test.Shims
{
    /// <summary>
    /// Event argument for passing the client to the subscriber of the event socket connection received.
    /// </summary>
    public class SocketConnectEventArgs : EventArgs
    {
        private readonly ISocketClient client;

        public ISocketClient SocketClient
        {
            get
            {
                return client;
            }
        }

        public SocketConnectEventArgs(ISocketClient client)
        {
            this.client  = client;            
        }
    }
}
