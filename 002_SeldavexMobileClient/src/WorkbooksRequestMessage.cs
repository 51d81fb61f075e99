using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
    // 
    // A message sent by the sender thread to the receiver thread, to request workbooks from a Seldavex Server instance.  The receiver thread will
    // return the result to the CompleteCallback, causing the call to GetWorkbooks to return a task containing the response message.
    //
    public sealed class WorkbooksRequestMessage : IRequestMessage
    {
        /// <summary>
        /// Page numbers start at 1, and 0 or a negative value throws. A null query is allowed.
        /// </summary>
        public WorkbooksRequestMessage(int pageNumber, SheetItemSet sheetItemSet, Query query = null)
        {
            if (pageNumber < 1)
                throw new ArgumentOutOfRangeException(nameof(pageNumber));

            this.pageNumber = pageNumber;
            this.sheetItemSet = sheetItemSet;
            this.query = query;
        }


        public int PageNumber
        {
            get { return pageNumber; }
        }


        public SheetItemSet SheetItemSet
        {
            get { return sheetItemSet; }
        }
        public Query Query
        {
            get { return query; }
        }


        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }

        private readonly int pageNumber;
        private readonly SheetItemSet sheetItemSet;
        private readonly Query query;
    }
}
