/*
 * A visitor base with empty overloads for all four filter kinds, so a subclass overrides only the
 * kinds it handles and the other kinds are silently ignored.
 */
namespace Seldavex.Mobile.Domain
{
    public abstract class FilterExpressionVisitor : IFilterExpressionVisitor
    {
        public virtual void Visit(DatePropertyFilterExpression dateFilter)
        {
        }

        public virtual void Visit(StringPropertyFilterExpression stringFilter)
        {
        }

        public virtual void Visit(WorkbookPropertyFilterExpression workbookFilter)
        {
        }

        public virtual void Visit(SheetItemTypeFilterExpression sheetItemTypeFilter)
        {
        }
    }
}
