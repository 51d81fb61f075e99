/*
 * Declares one Visit overload per concrete filter type, so a new filter type also needs a new
 * overload here.
 */
namespace Seldavex.Mobile.Domain
{
    public interface IFilterExpressionVisitor
    {
        void Visit(DatePropertyFilterExpression dateFilter);
        void Visit(StringPropertyFilterExpression stringFilter);
        void Visit(WorkbookPropertyFilterExpression workbookFilter);
        void Visit(SheetItemTypeFilterExpression sheetItemType);
    }
}
