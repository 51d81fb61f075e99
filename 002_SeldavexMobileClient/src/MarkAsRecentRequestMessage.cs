/*
 * Carries one sheet item in a request message, which a visitor receives through its Visit overload
 * for this type.
 */
using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    public sealed class MarkAsRecentRequestMessage : IRequestMessage
    {
        private readonly ISheetItem sheetItem;

        public MarkAsRecentRequestMessage(ISheetItem sheetItem) {
            // A null item is rejected here, so SheetItem is never null.
            if (sheetItem == null)
                throw new ArgumentNullException("sheetItem");

            this.sheetItem = sheetItem;
        }

        public ISheetItem SheetItem => this.sheetItem;

        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor) => visitor.Visit(this);
    }
}
