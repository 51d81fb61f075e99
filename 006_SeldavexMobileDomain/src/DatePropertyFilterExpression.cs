/*
 * A filter term that compares a date field with a DateTimeOffset value using one of two operators.
 * Accept sends it to the visitor's date overload, which completes the double dispatch.
 */
using System;

namespace Seldavex.Mobile.Domain
{
    public sealed class DatePropertyFilterExpression : PropertyFilterExpression<DateTimeOffset>
    {
        private readonly DateOperator dateOperator;

        public DatePropertyFilterExpression(FieldIdentifier field, DateOperator dateOperator, DateTimeOffset value)
              : base(field, value)
        {
            this.dateOperator = dateOperator;
        }

        public DateOperator Operator { get { return dateOperator; } }

        public override void Accept(IFilterExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
