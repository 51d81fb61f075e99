/*
 * Encrypts bytes with an RSA public key given as raw modulus and exponent bytes.
 */
namespace Seldavex.Mobile.Core
{
    public interface IRSACryptography
    {
        byte[] Encrypt (byte[] data, byte[] modulus, byte[] exponent);
    }
}
