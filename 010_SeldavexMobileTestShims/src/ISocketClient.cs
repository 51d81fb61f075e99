/*
 * Declares a disposable socket client that connects to an address and port asynchronously, exposes
 * its stream, and reports connection state, available bytes and the remote endpoint.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Test.Shims
{
    public interface ISocketClient : IDisposable
    {
        Stream Stream { get; }

        Task ConnectAsync(String address, int port);

        Task DisconnectAsync();
        
        Boolean Connected { get; }
        Int32 Available { get; }
        
        String RemoteAddress { get; }
        Int32 RemotePort { get; }
    }
}
