/*
 * Models a public-key reply: the key's modulus and exponent as strings, a key id, and the Result
 * wrapper around them. The JsonProperty attributes on the constructor parameters let
 * Newtonsoft.Json bind the JSON names "n" and "e" to modulus and exponent. The values are kept as
 * received, with no decoding here.
 */
using Newtonsoft.Json;

namespace Seldavex.Mobile.Client.Http.VizPortal
{
    public sealed class PublicKey
    {
        readonly string modulus;
        readonly string exponent;

        public PublicKey([JsonProperty("n")] string modulus, [JsonProperty("e")] string exponent)
        {
            this.modulus = modulus;
            this.exponent = exponent;
        }

        public string Modulus => modulus;
        public string Exponent => exponent;
    }

    public sealed class PublicKeyResult
    {
        readonly string keyId;
        readonly PublicKey key;

        public PublicKeyResult(string keyId, PublicKey key, Error[] errors = null)
        {
            // Any server error throws before the key is stored.
            errors.ThrowIfPopulated();
            this.keyId = keyId;
            this.key = key;
        }

        public string KeyId => keyId;
        public PublicKey Key => key;
    }

    public sealed class PublicKeyResponse
    {
        readonly PublicKeyResult result;

        public PublicKeyResponse(PublicKeyResult result)
        {
            this.result = result;
        }

        public PublicKeyResult Result => result;
    }
}
