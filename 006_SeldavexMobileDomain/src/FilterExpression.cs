/*
 * Root of the filter hierarchy; each subclass dispatches itself to a visitor.
 */
namespace Seldavex.Mobile.Domain
{
    public abstract class FilterExpression
    {
        public abstract void Accept(IFilterExpressionVisitor visitor);
    }
}
