/*
 * A parameterless logout request message that visitors handle through their matching Visit
 * overload.
 */
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public sealed class LogoutRequestMessage : IRequestMessage
    {
        public static readonly LogoutRequestMessage Singleton = new LogoutRequestMessage();

        /// <summary>
        /// Private, so Singleton is the only instance.
        /// </summary>
        private LogoutRequestMessage() {
        }

        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor) => visitor.Visit(this);
    }
}
