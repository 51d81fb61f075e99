/*
 * A filter on a field with a string value. The null check runs after the base constructor stores
 * the value, but throwing still means no instance with a null value is ever returned.
 */
using System;

namespace Seldavex.Mobile.Domain
{
    public sealed class StringPropertyFilterExpression : PropertyFilterExpression<string>
    {
        public StringPropertyFilterExpression(
            FieldIdentifier field,
            string value)
            : base(field, value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
        }

        public override void Accept(IFilterExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
