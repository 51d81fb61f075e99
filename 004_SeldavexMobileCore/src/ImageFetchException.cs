using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Exception thrown when an image fetch fails.
    /// </summary>
    public class ImageFetchException : Exception
    {
        /// <summary>
        /// Constructor for ImageFetchException class.
        /// </summary>
        public ImageFetchException()
        {
        }

        /// <summary>
        /// Constructor for ImageFetchException class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public ImageFetchException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor for ImageFetchException class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">An inner exception.</param>
        public ImageFetchException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
