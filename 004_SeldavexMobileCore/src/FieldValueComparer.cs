/*
 * Orders field values by label and then by value, both compared by current culture ignoring case,
 * with nulls first.
 */
namespace Seldavex.Mobile.Core
{
    using System;
    using System.Collections.Generic;

    using Domain;

    public class FieldValueComparer : IComparer<FieldValue>
    {
        public static readonly FieldValueComparer Singleton = new FieldValueComparer();

        private FieldValueComparer()
        {
            
        }

        public int Compare(FieldValue x, FieldValue y)
        {
            // Null sorts before any value, and two nulls are equal.
            if (x == null || y == null)
            {
                if (x == null && y == null)
                {
                    return 0;
                }
                if (x != null)
                {
                    return 1;
                }
                return -1;
            }

            var comparison = string.Compare(x.Label, y.Label, StringComparison.CurrentCultureIgnoreCase);
            if (comparison == 0)
            {
                // Values compare as text, so for equal labels 10 sorts before 9.
                comparison = string.Compare(x.Value, y.Value, StringComparison.CurrentCultureIgnoreCase);
            }

            return comparison;
        }
    }
}
