using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Exception thrown when an object fetch or deserialization fails.
    /// </summary>
    public class InvalidObjectDataException : Exception
    {
        /// <summary>
        /// Constructor for InvalidObjectDataException class.
        /// </summary>
        public InvalidObjectDataException()
        {
        }

        /// <summary>
        /// Constructor for InvalidObjectDataException class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public InvalidObjectDataException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor for InvalidObjectDataException class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">An inner exception.</param>
        public InvalidObjectDataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
