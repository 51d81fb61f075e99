/*
 * Orders values through a chain of comparers: each one is tried in list order, and the first
 * non-zero result decides, so later comparers only break ties.
 */
namespace Seldavex.Mobile.Core
{
    using System;
    using System.Collections.Generic;

    public class CompositeComparer<T> : IComparer<T>
    {
        private readonly IList<IComparer<T>> comparers;

        public CompositeComparer(IList<IComparer<T>> comparers)
        {
            if (comparers == null)
            {
                throw new ArgumentNullException("comparers");
            }
            this.comparers = comparers;
        }

        public int Compare(T x, T y)
        {
            foreach (var cmp in comparers)
            {
                int result = cmp.Compare(x,y);
                if (result != 0)
                {
                    return result;
                }
            }
            // Reached when every comparer reported equality or the list is empty, so the two
            // values count as equal.
            return 0;
        }
    }
}
