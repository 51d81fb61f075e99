using System;

namespace Seldavex.Mobile.Client
{
    //
    // A message sent by the sender thread to the receiver thread, to request a sheet image from a Seldavex Server instance.  The receiver thread will
    // return the result to the CompleteCallback, causing the call to GetSheetImage to return a task containing the response message. scaleFactor, width,
    // and height are display parameters (in points) and not pixels.
    //
    public sealed class SheetImageRequestMessage : IRequestMessage
    {
        /// <summary>
        /// Only the identifier is checked. Sizes, scale and maxAge are passed on unvalidated.
        /// </summary>
        public SheetImageRequestMessage(string sheetIdentifier, int scaleFactor, int width, int height, TimeSpan maxAge, DateTimeOffset? lastModified)
        {
            if (sheetIdentifier == null)
                throw new ArgumentNullException(nameof(sheetIdentifier));

            SheetIdentifier = sheetIdentifier;
            ScaleFactor = scaleFactor;
            Width = width;
            Height = height;
            // maxAge and lastModified decide whether a cached image may be reused rather than
            // rendered again.
            MaxAge = maxAge;
            LastModified = lastModified;
        }


        public string SheetIdentifier { get; }


        public int ScaleFactor { get; }


        public int Width { get; }


        public int Height { get; }


        public TimeSpan MaxAge { get; }


        /// <summary>
        /// A null value means the last modification time is not known for this sheet.
        /// </summary>
        public DateTimeOffset? LastModified { get; }


        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
