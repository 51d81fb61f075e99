using System;

namespace Seldavex.Mobile.Client
{
    // 
    // A message sent by the sender thread to the receiver thread, to request authentication of credentials with a Seldavex Server instance.  The receiver thread will
    // return the result to the CompleteCallback, causing the call to Login to return a task containing the response message.
    //
    public sealed class LoginRequestMessage : IRequestMessage
    {
        /// <summary>
        /// All three values are required. The password is expected already encrypted with the key
        /// named by keyIdentifier.
        /// </summary>
        public LoginRequestMessage(string userName, byte[] encryptedPassword, string keyIdentifier)
        {
            if (userName == null)
                throw new ArgumentNullException(nameof(userName));
            if (encryptedPassword == null)
                throw new ArgumentNullException(nameof(encryptedPassword));
            if (keyIdentifier == null)
                throw new ArgumentNullException(nameof(keyIdentifier));

            this.userName = userName;
            this.encryptedPassword = encryptedPassword;
            this.keyIdentifier = keyIdentifier;
        }


        public string UserName
        {
            get { return userName; }
        }


        /// <summary>
        /// This returns the same array that was passed in, so a change made by the caller shows
        /// through here.
        /// </summary>
        public byte[] EncryptedPassword
        {
            get { return encryptedPassword; }
        }


        public string KeyIdentifier
        {
            get { return keyIdentifier; }
        }


        /// <summary>
        /// Visitor dispatch, so the receiver can choose its handling by message type without casts.
        /// </summary>
        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }


        private readonly string userName;
        private readonly byte[] encryptedPassword;
        private readonly string keyIdentifier;
    }
}
