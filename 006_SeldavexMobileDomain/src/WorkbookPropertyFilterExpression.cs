/*
 * A filter whose value is a Workbook. Construction requires a non-null workbook, and Accept sends
 * the filter to the visitor's workbook overload.
 */
using System;

namespace Seldavex.Mobile.Domain
{
    public sealed class WorkbookPropertyFilterExpression : PropertyFilterExpression<Workbook>
    {
        public WorkbookPropertyFilterExpression(
            FieldIdentifier field,
            Workbook workbook)
            : base(field, workbook)
        {
            if (workbook == null)
            {
                throw new ArgumentNullException(nameof(workbook));
            }
        }

        public override void Accept(IFilterExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
