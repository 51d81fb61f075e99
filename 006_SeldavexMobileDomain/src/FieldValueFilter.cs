/*
 * Pairs a field identifier with a required FieldValue and gives the pair value equality, so it can
 * be used as a set member or dictionary key.
 */
using System;

namespace Seldavex.Mobile.Domain
{
    public sealed class FieldValueFilter
    {
        private readonly FieldIdentifier field;
        private readonly FieldValue fieldValue;

        public FieldValueFilter(FieldIdentifier field, FieldValue fieldValue)
        {
            if (fieldValue == null)
            {
                throw new ArgumentNullException(nameof(fieldValue));
            }

            this.field = field;
            this.fieldValue = fieldValue;
        }

        public FieldIdentifier Field { get { return field; } }
        public FieldValue FieldValue { get { return fieldValue; } }

        public override bool Equals(object obj)
        {
            var other = obj as FieldValueFilter;
            // && binds tighter than ||, so this is true for the same instance or for the same
            // field with a FieldValue equal by value and label; null or another type gives false.
            return other != null ? this == other || this.Field == other.Field && this.FieldValue.Equals(other.FieldValue) : this == other;
        }

        public override int GetHashCode()
        {
            // Hashes value, label and field, the same parts Equals compares.
            return Tuple.Create(this.FieldValue.Value, this.FieldValue.Label, this.Field).GetHashCode();
        }
    }
}
