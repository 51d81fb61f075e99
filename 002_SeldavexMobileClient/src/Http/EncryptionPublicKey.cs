/*
 * Holds a public key as modulus and exponent strings plus a key identifier. The constructor
 * rejects any null argument with ArgumentNullException, and the setters are private, so none of
 * the three values can change after construction.
 */
namespace Seldavex.Mobile.Client.Http {
    using System;

    public sealed class EncryptionPublicKey {
        public string Modulus {
            get;
            private set;
        }

        public string Exponent {
            get;
            private set;
        }

        public string KeyIdentifier {
            get;
            private set;
        }

        public EncryptionPublicKey(string modulus, string exponent, string keyIdentifier) {
            if (modulus == null) {
                throw new ArgumentNullException("modulus");
            }
            if (exponent == null) {
                throw new ArgumentNullException("exponent");
            }
            if (keyIdentifier == null) {
                throw new ArgumentNullException("keyIdentifier");
            }
            Modulus = modulus;
            Exponent = exponent;
            KeyIdentifier = keyIdentifier;
        }
    }
}
