using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Seldavex.Mobile.Client.Http
{
    /// <summary>
    /// Represents an HTTP server.
    /// </summary>
    public sealed class HttpServer : IDisposable
    {
        //
        // Constants
        //

        /// <summary>
        /// Gets the server address.
        /// </summary>
        public static readonly string ServerAddress = IPAddress.Loopback.ToString();

        //
        // Fields
        //

        private readonly IObservable<Unit> handledRequests;
        /// <summary>
        /// Holds the single subscription to the request pipeline; a non-null inner disposable means
        /// the server is running, and disposing it closes the listener.
        /// </summary>
        private readonly SerialDisposable disposable = new SerialDisposable();
        private readonly object gate = new object();

        //
        // Constructor, dispose, start, and stop methods.
        //

        /// <summary>
        /// Initializes a new <see cref="HttpServer"/> instance.
        /// </summary>
        /// <param name="port">The port the server is listening on.</param>
        public HttpServer(int port)
        {
            // Observable.Using opens a fresh listener on every subscription and closes it when
            // that subscription ends, so Stop followed by Start rebinds the port.
            IObservable<HttpListenerContext> contexts = Observable.Using(() =>
            {
                var listener = new HttpListener();    
                listener.Prefixes.Add($"http://{ServerAddress}:{port}/");
                listener.Start();
                return new HttpListenerHolder(listener);
            }, holder => Observable.Repeat(Observable.FromAsync(holder.Listener.GetContextAsync)));

            // A handler that throws yields an empty sequence instead of an error, so one failed
            // request never ends the whole accept loop.
            handledRequests = contexts.SelectMany(context => Observable.FromAsync(ct => HandleRequest(context, ct)).OnErrorResumeNext(Observable.Empty<Unit>()));
        }

        /// <summary>
        /// Frees resources held by this instance.
        /// </summary>
        public void Dispose()
        {
            // The gate keeps Dispose from racing Start or Stop on the same SerialDisposable.
            lock (gate)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Starts the HTTP server.
        /// </summary>
        public void Start()
        {
            lock (gate)
            {
                // Once disposed, the SerialDisposable would dispose any new subscription
                // immediately, so Start fails loudly instead of silently doing nothing.
                if (disposable.IsDisposed)
                    throw new ObjectDisposedException(GetType().Name);
                // Calling Start while already running is a no-op and does not open a second
                // listener.
                if (disposable.Disposable == null)
                    disposable.Disposable = handledRequests.Subscribe();
            }
        }

        /// <summary>
        /// Stops the HTTP server.
        /// </summary>
        public void Stop()
        {
            lock (gate)
            {
                // Setting null disposes the current subscription, which closes the listener, but
                // leaves the server able to start again.
                disposable.Disposable = null;
            }
        }

        //
        // Properties
        //

        /// <summary>
        /// Gets whether the HTTP server is currently running.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                lock (gate)
                    return disposable.Disposable != null;
            }
        }

        //
        // Handling HTTP requests.
        //

        private async Task HandleRequest(HttpListenerContext context, CancellationToken cancellationToken)
        {
            // A request can arrive just as the subscription is torn down; in that case it is
            // dropped without a response.
            if (cancellationToken.IsCancellationRequested)
                return;

            // The first registered handler whose predicate matches wins, so registration order
            // decides priority. The list is read here without the gate, while AddHandler and
            // RemoveHandler modify it under the lock.
            var handler = handlers.FirstOrDefault(handler_ => handler_.Predicate(context));
            if (handler != null)
            {
                await handler.Handler(context).ConfigureAwait(false);
            }
            else
            {
                // 501 Not Implemented is sent when no handler's predicate accepts the request.
                context.Response.StatusCode = 501;
                context.Response.Close();
            }
        }

        #region Handlers

        /// <summary>
        /// Represents an HTTP request handler.
        /// </summary>
        private sealed class RequestHandler
        {
            /// <summary>
            /// Gets the handler's request predicate.
            /// </summary>
            public Func<HttpListenerContext, bool> Predicate { get; }

            /// <summary>
            /// Gets the handler's core functionality.
            /// </summary>
            public Func<HttpListenerContext, Task> Handler { get; }

            /// <summary>
            /// Initializes a new <see cref="RequestHandler"/> instance.
            /// </summary>
            /// <param name="predicate">Determines whether or not this handler should be used to process a request.</param>
            /// <param name="handler">Handles individual HTTP requests.</param>
            public RequestHandler(Func<HttpListenerContext, bool> predicate, Func<HttpListenerContext, Task> handler)
            {
                Predicate = predicate;
                Handler = handler;
            }
        }

        #endregion

        #region AddHandler

        private readonly LinkedList<RequestHandler> handlers = new LinkedList<RequestHandler>();

        /// <summary>
        /// Adds an HTTP handler.
        /// </summary>
        /// <param name="predicate">Determines whether or not the handler should be used to process a request.</param>
        /// <param name="handler">Handles individual HTTP requests.</param>
        public IDisposable AddHandler(Func<HttpListenerContext, bool> predicate, Func<HttpListenerContext, Task> handler)
        {
            LinkedListNode<RequestHandler> node;
            var requestHandler = new RequestHandler(predicate, handler);
            lock (gate)
            {
                node = handlers.AddLast(requestHandler);
            }

            // The returned disposable unregisters only this node, so the same pair added twice is
            // removed one at a time.
            return Disposable.Create(() => RemoveHandler(node));
        }

        // Removes the specified node from the list of handlers.

        private void RemoveHandler(LinkedListNode<RequestHandler> node)
        {
            lock (gate)
            {
                // A node that has already been removed has a null List, which makes disposing the
                // registration more than once harmless.
                var list = node.List;
                if (list == null) // Already removed
                    return;
                try
                {
                    list.Remove(node);
                }
                catch (InvalidOperationException)
                {
                    // Thrown if the node was already removed.
                }
            }
        }

        #endregion

        #region HttpListenerHolder

        /// <summary>
        /// Wraps the listener so Observable.Using can close it when the subscription ends.
        /// </summary>
        private sealed class HttpListenerHolder : IDisposable
        {
            public HttpListener Listener { get; }

            public HttpListenerHolder(HttpListener listener)
            {
                Listener = listener;
            }

            public void Dispose()
            {
                Listener.Close();
            }
        }

        #endregion
    }
}
