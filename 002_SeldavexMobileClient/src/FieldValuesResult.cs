/*
 * Immutable holders for one page of field values: FieldValuesResponse wraps a
 * FieldValuesPageResult, which carries the total count, whether more items remain, and the values
 * in that page.
 */
using Seldavex.Mobile.Domain;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
    public sealed class FieldValuesResponse
    {
        private readonly FieldValuesPageResult result;
        public FieldValuesResponse( FieldValuesPageResult result )
        {
            this.result = result;
        }

        public FieldValuesPageResult Result { get { return result; } }
    }

    public class FieldValuesPageResult
    {
        readonly int   totalCount;
        readonly bool  moreItems;
        private readonly FieldValue[] fieldValues;
        /// <summary>
        /// Arguments are stored without validation, so a null array stays null, and the array is
        /// exposed by reference through FieldValues.
        /// </summary>
        public FieldValuesPageResult( int totalCount, bool moreItems, FieldValue[] fieldValues )
        {
            this.totalCount = totalCount;
            this.moreItems = moreItems;
            this.fieldValues = fieldValues;
        }

        public int TotalCount { get { return totalCount; } }
        public bool MoreItems { get { return moreItems; } }

        public FieldValue[] FieldValues { get { return fieldValues; } }
    }
}
