/*
 * Wraps one TcpClient behind the socket client interface. It either creates an unconnected client,
 * to be connected later with ConnectAsync, or adopts a client that a listener has already
 * accepted, through the internal constructor.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Test.Shims
{
    public class SocketClient : ISocketClient, IDisposable
    {
        readonly TcpClient tcpClient;

        public SocketClient()
        {
            tcpClient = new TcpClient();
        }

        internal SocketClient(TcpClient client)
        {
            tcpClient = client;
        }

        public async Task ConnectAsync(string address, int port)
        {
            await tcpClient.ConnectAsync(address, port);
        }

        public async Task DisconnectAsync()
        {
            // Close runs on a thread pool thread so the call can be awaited.
            await Task.Run(() => 
            {
                tcpClient.Close();
            });
        }

        public Stream Stream { get { return tcpClient.GetStream(); } }
        public bool Connected { get { return tcpClient.Client.Connected; } }
        public int Available { get { return tcpClient.Available; } }

        private IPEndPoint RemoteEndpoint
        {
            get
            {
                // Null when the socket has no remote IP endpoint, so RemoteAddress and RemotePort
                // need a connected socket.
                return tcpClient.Client.RemoteEndPoint as IPEndPoint;
            }
        }

        public string RemoteAddress { get { return RemoteEndpoint.Address.ToString();  } }
        public int RemotePort { get { return RemoteEndpoint.Port; } }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closing the client also releases its stream; only the disposing path does any work, as
        /// the class has no finalizer.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
            }
        }
    }
}
