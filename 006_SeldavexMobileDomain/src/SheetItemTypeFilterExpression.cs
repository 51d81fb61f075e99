/*
 * A filter that restricts results to one sheet item type. It has no field, so QueryBuilder treats
 * any two item-type filters as the same slot and keeps only one.
 */
namespace Seldavex.Mobile.Domain
{
    public sealed class SheetItemTypeFilterExpression : FilterExpression
    {
        private readonly SheetItemType itemType;

        public SheetItemTypeFilterExpression(SheetItemType itemType)
        {
            this.itemType = itemType;
        }

        public SheetItemType ItemType { get { return this.itemType; } }

        public override void Accept(IFilterExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override string ToString()
        {
            return string.Format("SheetItemType == {0}", this.ItemType);
        }
    }
}
