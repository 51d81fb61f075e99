/*
 * Signals that site selection was cancelled. Deriving from OperationCanceledException lets
 * handlers for general cancellation catch it too.
 */
using System;

namespace Seldavex.Mobile.Core
{
    public class SiteSelectionCanceledException : OperationCanceledException
    {
        public SiteSelectionCanceledException() : base()
        {
        }

        public SiteSelectionCanceledException(string message) : base(message)
        {
        }

        public SiteSelectionCanceledException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
