using System;
using System.Security.Cryptography;

namespace Seldavex.Mobile.Core
{
    public sealed class PlatformRSACryptographyFactory : RSACryptographyFactory
    {
        public override IRSACryptography Create() => new RSACryptography();
    }

    /// <summary>
    /// RSA cryptography.
    /// </summary>
    public sealed class RSACryptography : IRSACryptography
    {
        /// <summary>
        /// Encrypt the specified data using the specified modulus and exponent.
        /// </summary>
        /// <returns>The encrypted data.</returns>
        /// <param name="data">Data to encrypt.</param>
        /// <param name="modulus">Modulus.</param>
        /// <param name="exponent">Exponent.</param>
        public byte[] Encrypt(byte[] data, byte[] modulus, byte[] exponent)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (modulus == null)
                throw new ArgumentNullException(nameof(modulus));
            if (exponent == null)
                throw new ArgumentNullException(nameof(exponent));
                
            using (var rsaProvider = new RSACryptoServiceProvider())
            {
                // Only the public key parts are imported, so this object can encrypt but not
                // decrypt.
                rsaProvider.ImportParameters(new RSAParameters { Modulus = modulus, Exponent = exponent });
                // false selects PKCS#1 v1.5 padding instead of OAEP; the data must fit within the
                // modulus size minus 11 bytes.
                return rsaProvider.Encrypt(data, false);
            }
        }
    }
}
