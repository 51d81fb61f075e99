using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    //
    // A message sent by the sender thread to the receiver thread, to request an sheetItem image from the Seldavex Server instance.  The receiver thread will
    // return the result to the CompleteCallback, causing the call to GetThumbnailImage to return a task containing the response message.
    //
    public sealed class ThumbnailImageRequestMessage : IRequestMessage
    {
        /// <summary>
        /// The item is required, because the request needs it to find the thumbnail.
        /// </summary>
        public ThumbnailImageRequestMessage(ISheetItem sheetItem)
        {
            if (sheetItem == null)
                throw new ArgumentNullException(nameof(sheetItem));

            this.sheetItem = sheetItem;
        }


        public ISheetItem SheetItem
        {
            get { return sheetItem; }
        }


        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }


        private readonly ISheetItem sheetItem;
    }
}
