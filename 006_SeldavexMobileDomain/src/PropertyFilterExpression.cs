/*
 * Generic base for filters on one field with a typed value; the field is exposed through
 * IPropertyFilterExpression so it can be compared without knowing the value type.
 */
namespace Seldavex.Mobile.Domain
{
    /// <summary>
    /// Base type for filter expressions.
    /// </summary>
    public abstract class PropertyFilterExpression<TProperty> : FilterExpression, IPropertyFilterExpression
    {
        private readonly FieldIdentifier field;
        private readonly TProperty value;

        protected PropertyFilterExpression(FieldIdentifier field, TProperty value)
        {
            this.field = field;
            this.value = value;
        }

        public FieldIdentifier Field { get { return field; } }
        public TProperty Value { get { return value; } }

        public override string ToString()
        {
            // Debug text: field Name with the string value abc prints Name == (String)[abc].
            return string.Format("{0} == ({1})[{2}]", this.Field, typeof(TProperty).Name, this.Value);
        }
    }
}
