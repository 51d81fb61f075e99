/*
 * A plain exception type with message and inner-exception constructors, adding no members of its
 * own.
 */
using System;

namespace Seldavex.Mobile.ViewModel
{
    public class SlimAuthLoginTestShimException : Exception
    {
        public SlimAuthLoginTestShimException(string message) 
            : base(message)
        {
        }

        public SlimAuthLoginTestShimException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
