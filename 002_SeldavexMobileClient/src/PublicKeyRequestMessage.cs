namespace Seldavex.Mobile.Client
{
    //
    // A message sent by the sender thread to the receiver thread, to request the public key to use to secure communications with a Seldavex Server instance.  The receiver thread will
    // return the result to the CompleteCallback, causing the call to GetPublicKey to return a task containing the response message.
    // 
    public sealed class PublicKeyRequestMessage : IRequestMessage
    {
        /// <summary>
        /// The message has no state, so one shared instance is enough and the constructor is
        /// private.
        /// </summary>
        private PublicKeyRequestMessage()
        {}


        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        public static readonly PublicKeyRequestMessage Singleton = new PublicKeyRequestMessage();
    }
}
