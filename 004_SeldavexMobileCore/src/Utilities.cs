using System;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Small shared helpers with no state.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// A generic code saving solution for disposing of instances of the <see cref="IDisposable"/> class.
        /// </summary>
        /// <typeparam name="T">This is of any type, so long as it extends <see cref="IDisposable"/>.</typeparam>
        /// <param name="disposable">This is a reference type (by design) so the value is permanently cleared once it is disposed.</param>
        /// <example>
        /// Utilities.SafeDispose( ref stream );
        /// </example>
        public static void SafeDispose<T>(ref T disposable) where T : class, IDisposable
        {
            // Null is a no-op, so calling it twice on the same field is harmless.
            if (disposable != null)
            {
                disposable.Dispose();
                // Cleared through the ref so the caller's field no longer points at the disposed
                // object.
                disposable = null;
            }
        }
    }
}
