/*
 * A shared, stateless comparer for FieldValue. Equals defers to FieldValue.Equals, which matches
 * Value and Label ordinally, and the hash combines the same two strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Seldavex.Mobile.Domain
{
    public sealed class FieldValueEqualityComparer : IEqualityComparer<FieldValue>
    {
        private FieldValueEqualityComparer()
        {
        }

        public static readonly FieldValueEqualityComparer Singleton = new FieldValueEqualityComparer();

        public bool Equals(FieldValue x, FieldValue y)
        {
            return EqualityComparer<FieldValue>.Default.Equals(x, y);
        }

        public int GetHashCode(FieldValue obj)
        {
            // obj must not be null, because its properties are read directly.
            return Tuple.Create(obj.Value, obj.Label).GetHashCode();
        }
    }
}
