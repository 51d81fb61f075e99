/*
 * Runs a single socket endpoint that receives text commands and routes each one to a registered
 * shim by Id. StartSocketListener supplies a platform listener and client once and subscribes
 * HandleConnection to every incoming connection. HandleConnection reads one message;
 * RouteMessageToShim splits it on '#' and calls the matching shim's Action; RouteMessage writes
 * any reply back and disconnects. StartSocketCommunication separately makes a one-time probe
 * connection to a remote server. All connections share one shim list, in which each Id appears at
 * most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;

namespace Seldavex.Mobile.Test.Shims
{
    /// <summary>
    /// This TestActionServer interacts with the various action modules (Shims).
    /// It piggy backs on top of the SocketListener to transfer messages to an from.
    /// It also routes the messages to the respective Shims.
    /// </summary>
    public sealed class TestActionServer
    {
        /// <summary>
        /// The shim list must exist before Register runs. The TestCore added here has no login,
        /// device or network fetchers, so the actions that need them throw. That lasts until a
        /// fully built TestCore with the same Id is registered and replaces it.
        /// </summary>
        private TestActionServer()
        {            
            // Allow the test core module to be registered by default.
            loadedShims = new List<IShim>();
            Register(new TestCore());
        }

        /// <summary>
        /// Created when the type is first used; every caller shares this one server and its shim
        /// list.
        /// </summary>
        private static readonly TestActionServer instance = new TestActionServer();

        // Instance accessor
        public static TestActionServer Instance
        {
            get { return instance; }
        }

        private List<IShim> loadedShims;

        private ISocketListener socketListener;

        private ISocketClient  socketClient;
        
        /// <summary>
        /// Local port that the listener accepts connections on.
        /// </summary>
        private readonly int port = 10110;

        /// <summary>
        /// Remote port that StartSocketCommunication connects to.
        /// </summary>
        private readonly int serverPort = 10101;


        /// <summary>
        /// Static, so once a probe connection succeeds, later calls do nothing for the rest of the
        /// process.
        /// </summary>
        private static bool isStarted = false;

        /// <summary>
        /// Assign the platform specific socket objects to the cross platform global variables
        /// </summary>
        /// <param name="listener"></param>
        /// <param name="client"></param>
        private void AssignPlatformSocket(ISocketListener listener, ISocketClient client)
        {
            if (listener == null) { throw new ArgumentNullException("listener", "Can't assign a null socket listener"); }
            if (client == null) { throw new ArgumentNullException("client", "Can't assign a null socket client"); }

            // Both objects must be non-null. The handler is subscribed only here, so it is
            // attached once per StartSocketListener call that gets this far.
            socketListener = listener;
            socketClient = client;

            // Handle event listener each time new connection is received
            socketListener.ConnectionReceived += HandleConnection;
        }

        /// <summary>
        /// Handle the connection that the listener received. This should read the incoming message and route it to 
        /// the appropriate shim.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public async void HandleConnection(object sender, SocketConnectEventArgs args)
        {
            // Runs as async void, so this catch must handle every failure, including a null args
            // or client and errors from routing. Failures are only logged and the connection is
            // left as it is.
            try
            {
                var client = args.SocketClient;

                if (client.Stream.CanRead)
                {
                    // Read the message
                    int bufferLength = 1024;
                    // Only one read is made. A message longer than 1024 bytes, or one arriving in
                    // several pieces, is routed with only what that read returned. A zero-byte
                    // read gives an empty string, which RouteMessageToShim answers with "The Shim
                    // message null".
                    byte[] buffer = new byte[bufferLength];
                    // This will wait until data can be read.
                    var len = await client.Stream.ReadAsync(buffer, 0, bufferLength);
                    // Route it to the appropriate shim
                    await RouteMessage(Encoding.UTF8.GetString(buffer, 0, len), client);
                }
            }
            catch (Exception exception)
            {
                Core.Log.Warn(this, "Exception reading and sending the test message to the shim : {0}", exception);
            }
        }

        /// <summary>
        /// Starts the test action server listener.
        /// </summary>
        /// <param name="socketListner"></param>
        /// <param name="socketClient"></param>
        public void StartSocketListener(ISocketListener socketListner, ISocketClient socketClient)
        {
            // Throws if a listener was already assigned, so listening can be started only once per
            // process. The null checks on the new objects happen in AssignPlatformSocket.
            if (socketListener != null) { throw new ArgumentNullException("Socket Interface is not assigned"); }

            // Populate the platform specific 
            AssignPlatformSocket(socketListner, socketClient);

            // Start the socket listener
            socketListener.StartListeningAsync(port);
        }


        /// <summary>
        /// This is starting the communication between socket server and the shim.
        /// </summary>
        public async void StartSocketCommunication(string address)
        {
            // Runs only before the first successful probe and only for a non-empty address. The
            // socket client must already be assigned through StartSocketListener; otherwise the
            // call fails and is only logged. The connection is opened and closed at once. Only
            // success sets isStarted, so after a failure a later call tries again.
            if ((isStarted == false) && (address != null && !string.IsNullOrEmpty(address))) 
            {
                try
                {
                    await socketClient.ConnectAsync(address, serverPort);                     
                    if (socketClient.Connected) { await socketClient.DisconnectAsync(); }
                    isStarted = true;
                }
                catch (Exception exception)
                {
                    Core.Log.Warn(this, "Cannot connect to python socket server: {0}", exception);
                }
            }
        }

        /// <summary>
        /// Register the Shim to the Action server. Only registered shim gets to perform the action server.
        /// </summary>
        /// <param name="shim"></param>
        public void Register(IShim shim)
        {
            // Any shim with the same Id is removed first, so Ids stay unique and a newer shim
            // replaces an older one. For example, registering a second TestHttpClientSession drops
            // the first.
            loadedShims.RemoveAll(current => current.Id == shim.Id);
            loadedShims.Add(shim);
        }

        /// <summary>
        /// Un-register the shim from the Action server.
        /// </summary>
        /// <param name="shim"></param>
        public void DeRegister(IShim shim)
        {
            // Removes by equality with the given instance through List.Remove, not by Id. For
            // shims that don't override Equals, a different object with the same Id stays
            // registered.
            loadedShims.Remove(shim);
        }

        /// <summary>
        /// Wrapper over the action server to perform the shim requests 
        /// Some requests involve retrieving data which has to be written back to the  shim client over the stream.
        /// </summary>
        /// <param name="shimMessage"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        private async Task RouteMessage(string shimMessage, ISocketClient client)
        {
            var returnMessage = RouteMessageToShim(shimMessage);

            // A reply is written only when the client is still connected and writable and the text
            // is not blank. The client is disconnected only after such a write, so when nothing is
            // sent the connection stays open.
            if (client.Connected && client.Stream.CanWrite && !string.IsNullOrWhiteSpace(returnMessage))
            {
                // Send it back to the requester
                byte[] message = Encoding.UTF8.GetBytes(returnMessage);
                client.Stream.Write(message, 0, message.Length);
                client.Stream.Flush();
                await client.DisconnectAsync();
            }
        }

        /// <summary>
        /// Wrapper over the Action server to route the shim message to the appropriate shim.
        /// </summary>
        /// <param name="shimMessage"></param>
        public string RouteMessageToShim(string shimMessage)
        {
            string returnMessage = string.Empty;            

            if (!string.IsNullOrWhiteSpace(shimMessage))
            {                
                // Example: "SHIM#CORE#TestCore#NetworkInfo#reachability=wifi" splits into five
                // parts. data[2] "TestCore" picks the shim, data[3] "NetworkInfo" is the action,
                // and the fifth part becomes the argument reachability=wifi. Argument values
                // cannot contain '#', since that character splits the message.
                var data = shimMessage.Split('#');
                // Message cannot be null and length must be atleast 4. Message Structure : SHIM#CORE#<shim name>#<action id>#[value,variable]*
                if (data.Length >= 4 || data.Length > 1 && data[1] == "TESTACKBAR")
                {
                    // Fix the variable only if there are any
                    Dictionary<string, string> value = new Dictionary<string, string>();
                    if (data.Length > 4) 
                    {
                        // Every part after the fourth is split on '='. Parts without exactly one
                        // '=', such as "flag" or "a=b=c", are dropped. A key given twice makes
                        // ToDictionary throw, and this method doesn't catch it.
                        value = data.Skip(4).Take(data.Length - 4).ToArray()
                                    .Select(part => part.Split('='))
                                    .Where(part => part.Length == 2)
                                    .ToDictionary(sp => sp[0], sp => sp[1]);
                    }
                    // Ids are compared with ordinal, case-sensitive equality, so "testcore" finds
                    // nothing and gets the "Shim not found" reply.
                    var shim = loadedShims.FirstOrDefault(s => s.Id == data[2]);
                    if (shim != null)
                    {
                        try
                        {
                            // The shim's return string becomes the reply. Shims throw for unknown
                            // actions or missing arguments, which the catch below turns into a
                            // reply.
                            returnMessage = shim.Action(data[3], value);
                        }
                        catch (Exception e)
                        {
                            // A shim failure becomes a reply of "#EXCEPTION#", a newline and the
                            // exception text, so the sender sees the error instead of the
                            // connection handler only logging it.
                            returnMessage = "#EXCEPTION#" + '\n' + e.ToString();
                        }
                    }
                    else
                    {
                        returnMessage = string.Format("Shim not found: {0}", data[2]);
                    }
                }
                else
                {
                    returnMessage = "The Shim message was invalid";
                }
            }
            else
            {
                returnMessage = "The Shim message null";
            }
            return returnMessage;
        }
    }    
}
