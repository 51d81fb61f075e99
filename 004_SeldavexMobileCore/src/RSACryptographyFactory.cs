using System;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Abstract factory for creating <see cref="IRSACryptography"/> instances.
    /// </summary>
    public abstract class RSACryptographyFactory
    {
        /// <summary>
        /// Static and unset until assigned, so every platform must set Current before any Create
        /// call.
        /// </summary>
        private static RSACryptographyFactory current;

        /// <summary>Create a new IRsaCryptography interface for asymmetric encryption</summary>
        /// <returns>IRsaCryptography for asymmetric encryption</returns>
        public abstract IRSACryptography Create();

        /// <summary>
        /// Gets or sets the <see cref="RSACryptographyFactory"/> used to create platform-specific
        /// <see cref="IRSACryptography"/> instances.
        /// </summary>
        /// <value>The <see cref="RSACryptographyFactory"/> instance to use.</value>
        /// <exception cref="InvalidOperationException">If there is no current <see cref="RSACryptographyFactory"/> available
        /// during a call to <code>get</code>, this will be thrown.</exception>
        public static RSACryptographyFactory Current
        {
            get
            {
                // Failing loudly here turns a forgotten platform setup into a clear error rather
                // than a null reference later.
                if (current == null)
                {
                    throw new InvalidOperationException("No current RSACryptographyFactory is available.");
                }

                return current;
            }
            set
            {
                // Null is accepted and simply puts the getter back into its throwing state.
                current = value;
            }
        }
    }
}
