/*
 * Request messages dispatch themselves to a visitor, returning the visitor's result type.
 */
namespace Seldavex.Mobile.Client
{
    public interface IRequestMessage
    {
        TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor); 
    }
}
