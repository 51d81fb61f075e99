using System;

namespace Seldavex.Mobile.Domain
{
    /// <summary>
    /// Object that represents the unique persistent identifier (either name or identifier) and text that's shown describing a filter
    /// or other UI object that lets you distinguish a set of data items from the collection.
    /// </summary>
    public sealed class FieldValue
    {
        private readonly string value;
        private readonly string label;
        private readonly int? count;

        public string Value { get { return value; }}
        public string Label { get { return label; }}
        public int? Count { get { return count; }}

        /// <summary>
        /// The numeric identifier is stored in its invariant-free decimal text form, so
        /// FieldValue(5, "x") and FieldValue("5", "x") compare equal.
        /// </summary>
        public FieldValue(int identifier, string label, int? count = null)
        {
            this.value = identifier.ToString();

            if (label == null)
            {
                throw new ArgumentNullException(nameof(label));
            }
            this.label = label;

            this.count = count;
        }

        /// <summary>
        /// Json.NET uses this overload, so deserialized values always carry a non-null string Value
        /// and Label.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public FieldValue(string value, string label, int? count = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            this.value = value;

            if (label == null)
            {
                throw new ArgumentNullException(nameof(label));
            }
            this.label = label;

            this.count = count;
        }

        /// <summary>
        /// Equality uses Value and Label compared ordinally; Count is ignored, so the same value
        /// with different counts is one item.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as FieldValue;
            return item != null ? (this == item) || (string.Equals(this.Value, item.Value, StringComparison.Ordinal) && string.Equals(this.Label, item.Label, StringComparison.Ordinal)) : this == obj;
        }

        /// <summary>
        /// Hashes the same pair Equals compares, keeping Count out so equal items land in the same
        /// bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return Tuple.Create(this.Value, this.Label).GetHashCode();
        }
    }
}
