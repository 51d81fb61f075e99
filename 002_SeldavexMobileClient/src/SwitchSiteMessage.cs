/*
 * Request message for switching sites that carries no data, so the private constructor leaves
 * Singleton as its only instance.
 */
namespace Seldavex.Mobile.Client
{
    public sealed class SwitchSiteMessage : IRequestMessage
    {
        private SwitchSiteMessage()
        {
        }

        public static readonly SwitchSiteMessage Singleton = new SwitchSiteMessage();

        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
