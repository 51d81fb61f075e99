namespace Seldavex.Mobile.Client
{
    /// <summary>
    /// Encrypt a string and convert it to a byte array.
    /// </summary>
    public interface IEncryptionKey
    {
        string KeyIdentifier { get; }

        /// <summary>
        /// Encrypts with the key named by KeyIdentifier; that identifier must be sent along with
        /// the result.
        /// </summary>
        byte[] Encrypt(string secret);
    }
}
