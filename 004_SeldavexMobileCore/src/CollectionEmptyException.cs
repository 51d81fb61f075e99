using System;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Represents an exception that can be thrown when expecting a collection to at least contain
    /// one item after the collection is considered "loaded", and the collection did not contain 
    /// any items.
    /// </summary>
    public sealed class CollectionEmptyException : Exception
    {
        /// <summary>
        /// Constructs a new <see cref="CollectionEmptyException" /> without using any additional text or
        /// causing exception to provide more context about the specific exception that occurred.
        /// </summary>
        public CollectionEmptyException()
            : base()
        {
        }

        /// <summary>
        /// Constructs a new <see cref="CollectionEmptyException" /> with a message to provide context
        /// about the specific exception that occurred.
        /// </summary>
        /// <param name="message">A message to provide context about the exception.</param>
        public CollectionEmptyException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructs a new <see cref="CollectionEmptyException" /> with a message and inner exception
        /// to provide context about the specific exception that occurred.
        /// </summary>
        /// <param name="message">A message to provide context about the exception.</param>
        /// <param name="innerException">An exception that was the caused
        /// <see cref="CollectionEmptyException" /> the be thrown; or <c>null</c> to have no inner
        /// exception.</param>
        public CollectionEmptyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
