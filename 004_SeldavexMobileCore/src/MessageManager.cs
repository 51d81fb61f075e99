using System;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Singleton message manager for the app.
    /// </summary>
    public sealed class MessageManager
    {
        /// <summary>
        /// Singleton instance of the <see cref="MessageManager"/> class.
        /// </summary>
        public static readonly MessageManager Singleton = new MessageManager();

        // Singleton/private constructor.
        MessageManager()
        {
        }

        /// <summary>
        /// Subscribes an action handler to the internal Observable<<typeparam name="TMessage"/>>. Simple IDisposable
        /// wrapper around the GetObservable(). Clients can simply hold on to the IDisposable returned by this method and
        /// call Dispose to unsubscribe.
        /// </summary>
        /// <returns>IDisposable usable to unsubscribe with message from internal observable.</returns>
        /// <param name="handler">The action to handle the message when it is emitted.</param>
        /// <typeparam name="TMessage">The message type.</typeparam>
        public IDisposable Subscribe<TMessage>(Action<TMessage> handler)
        {
            // The returned subscription keeps the handler alive until disposed.
            return GetObservable<TMessage>().Subscribe(handler);
        }

        /// <summary>
        /// Provides all observers the opportuinty to subscribe with the <see cref="MessageManager"/> singleton. The observer
        /// provides the message type to respond to via the type argument. If more then one observer is interested in a given
        /// message, they can simply subscribe.
        /// </summary>
        /// <returns>An <see cref="IObservable{1}"/> that can be used to subscribe to messages of type <typeparamref name="TMessage"/>.</returns>        
        /// <typeparam name="TMessage">The type of message being subscribed to.</typeparam>
        public IObservable<TMessage> GetObservable<TMessage>()
        {
            // Each message type has its own publisher, so subscribers only see messages published
            // with exactly the same TMessage.
            return Publisher<TMessage>.Instance.Observable;
        }

        /// <summary>
        /// Publish a message.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <typeparam name="TMessage">The message type.</typeparam>
        public void Publish<TMessage>(TMessage message)
        {
            // Delivered synchronously to current subscribers only; nothing is buffered for later
            // subscribers.
            Publisher<TMessage>.Instance.Publish(message);
        }

        // Proper message subject pub-sub instance. The shared instance for each message type
        // interfaces with its internal subject.
        sealed class Publisher<TMessage>
        {
            // Singleton internal access

            public IObservable<TMessage> Observable
            {
                get
                {
                    // AsObservable hides the subject so subscribers cannot publish or complete it.
                    return subject.AsObservable();
                }
            }

            public void Publish(TMessage message)
            {
                // Subject has no completion here, so subscriptions stay open for the life of the
                // process.
                subject.OnNext(message);
            }

            public Publisher()
            {
            }

            // Singleton per any message type held using a private type.
            public static readonly Publisher<TMessage> Instance = new Publisher<TMessage>();

            /// <summary>
            /// One subject per closed generic type, created with the type's static initialization.
            /// </summary>
            readonly Subject<TMessage> subject = new Subject<TMessage>();
        }
    }
}
