using System;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Exception thrown when a favorite status fetch or set fails.
    /// </summary>
    public class FavoriteStatusException : Exception
    {
        /// <summary>
        /// Constructor for FavoriteStatusException class.
        /// </summary>
        public FavoriteStatusException()
        {
        }

        /// <summary>
        /// Constructor for FavoriteStatusException class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public FavoriteStatusException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor for FavoriteStatusException class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">An inner exception.</param>
        public FavoriteStatusException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
