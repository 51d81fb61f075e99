/*
 * Accepts TCP connections on a port and hands each connected client to ConnectionReceived, wrapped
 * as a SocketClient. StartListeningAsync creates the listener and the cancellation source, then
 * runs the accept loop until StopListening cancels it; when the loop exits it stops and clears the
 * listener. StopListening and LocalPort need StartListeningAsync to have run first.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Test.Shims
{
    public class SocketListener: ISocketListener
    {
        private TcpListener tcpListener;
        private CancellationTokenSource cancelListener;

        public EventHandler<SocketConnectEventArgs> ConnectionReceived {get; set;}

        public SocketListener()
        {
            // A no-op default lets the event be raised without subscribers.
            ConnectionReceived = (_, __) => { };
        }

        public async Task StartListeningAsync(int port)
        {
            cancelListener = new CancellationTokenSource();
            tcpListener = new TcpListener(IPAddress.Any, port);
            try
            {
                tcpListener.Start();
            }
            catch(SocketException e)
            {
                Log.Error(this, "Cannot start tcp listener:{0}", e.Message);
                // Cancelling here makes the accept loop exit at once, and on exit it stops and
                // clears the listener.
                cancelListener.Cancel(true);
            }

            await WaitForConnections(cancelListener.Token);
        }

        public async Task StopListeningAsync()
        {
            await Task.Run(() => 
            {
                StopListening();
            });
        }

        public void StopListening()
        {
            // Requests cancellation and stops the listener so a pending accept ends at once.
            cancelListener.Cancel(true);
            tcpListener?.Stop();
        }

        public int LocalPort
        {
            get
            {
                return ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            }
        }

        private async Task WaitForConnections(CancellationToken cancellationToken)
        {
            // Retry delay between accepts: it doubles after each SocketException (500, 1000, 2000
            // ms) and returns to 500 after an accept that does not throw.
            int timeIntervalInMilliSeconds = 500;
            while (!cancellationToken.IsCancellationRequested)
            {
                try 
                {
                    // The token only keeps Task.Run from starting once cancellation is requested;
                    // a pending accept ends when StopListening stops the listener.
                    var client = await Task.Run(() => tcpListener.AcceptTcpClientAsync(), cancellationToken);
                    if(client != null && client.Connected)
                    {
                        var args = new SocketConnectEventArgs(new SocketClient(client));

                        if(ConnectionReceived != null)
                        {
                            ConnectionReceived(this, args);
                        }
                    }
                    timeIntervalInMilliSeconds = 500;
                } 
                catch(SocketException)
                {
                    timeIntervalInMilliSeconds *= 2;
                }
                catch(Exception) when (cancellationToken.IsCancellationRequested)
                {
                }

                await Task.Delay(timeIntervalInMilliSeconds);
            }

            tcpListener.Stop();
            tcpListener = null;
        }
    }
}
