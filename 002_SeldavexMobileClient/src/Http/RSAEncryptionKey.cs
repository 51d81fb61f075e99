namespace Seldavex.Mobile.Client.Http {
    using System;
    using System.Text;

    using Seldavex.Mobile.Core;

    /// <summary>
    /// The server's RSA public key, whose modulus and exponent arrive as big-endian hex strings.
    /// The secret is encrypted as UTF-8 (PKCS#1 v1.5) and sent as a lowercase hex cipher string.
    /// </summary>
    public sealed class RSAEncryptionKey : IEncryptionKey {
        private readonly IRSACryptography cryptography;
        private readonly EncryptionPublicKey publicKey;

        public RSAEncryptionKey(IRSACryptography cryptography, EncryptionPublicKey publicKey) {
            if (cryptography == null) {
                throw new ArgumentNullException(nameof(cryptography));
            }
            if (publicKey == null) {
                throw new ArgumentNullException(nameof(publicKey));
            }

            this.cryptography = cryptography;
            this.publicKey = publicKey;
        }

        public string KeyIdentifier => this.publicKey.KeyIdentifier;

        public byte[] Encrypt(string secret) {
            return this.cryptography.Encrypt(Encoding.UTF8.GetBytes(secret), FromHex(this.publicKey.Modulus), FromHex(this.publicKey.Exponent));
        }

        public static string GetCipherString(byte[] cipher) {
            return Convert.ToHexString(cipher).ToLowerInvariant();
        }

        private static byte[] FromHex(string hex) {
            return Convert.FromHexString(hex.Length % 2 == 0 ? hex : "0" + hex);
        }
    }
}
