/*
 * Request message carrying the URL for a Windows integrated login; it rejects null at construction
 * and dispatches to the visitor's matching Visit overload.
 */
using System;

namespace Seldavex.Mobile.Client
{
    public class WindowsIntegratedLoginRequestMessage : IRequestMessage
    {
        private readonly Uri authenticationUrl;

        public WindowsIntegratedLoginRequestMessage(Uri authenticationUrl)
        {
            if (authenticationUrl == null)
            {
                throw new ArgumentNullException(nameof(authenticationUrl));
            }

            this.authenticationUrl = authenticationUrl;
        }

        public Uri AuthenticationUrl => this.authenticationUrl;

        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor) => visitor.Visit(this);
    }
}
