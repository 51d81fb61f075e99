/*
 * Declares a listener started and stopped asynchronously on a port, exposing its local port and a
 * settable ConnectionReceived handler.
 */
using System;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Test.Shims
{
    public interface ISocketListener
    {
        Task StartListeningAsync(Int32 port);

        Task StopListeningAsync();

        Int32 LocalPort { get; }

        EventHandler<SocketConnectEventArgs> ConnectionReceived { get; set; }
    }
}
