/*
 * Checks that a login password encrypted with the server's published RSA key can be decrypted with
 * the matching private key. PlatformRsa acts as both factory and cryptography. It is set as
 * RSACryptographyFactory.Current before the key reply is read, and it encrypts with PKCS#1 v1.5
 * padding.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Client.Http.VizPortal;
using Seldavex.Mobile.Core;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	public class PasswordEncryptionTests
	{
		// The app's own IRSACryptography is 005_SeldavexMobileCore/src/PlatformRSACryptography.cs (Android project, not built here).
		sealed class PlatformRsa : RSACryptographyFactory, IRSACryptography
		{
			public override IRSACryptography Create() => this;
			public byte[] Encrypt(byte[] data, byte[] modulus, byte[] exponent)
			{
				using var rsa = RSA.Create(new RSAParameters { Modulus = modulus, Exponent = exponent });
				return rsa.Encrypt(data, RSAEncryptionPadding.Pkcs1);
			}
		}

		[Fact]
		public async Task ServerDecryptsTheLoginPasswordWithItsPrivateKey()
		{
			using var server = RSA.Create(2048);
			// Only the public key is exported. The reply sends the modulus as lowercase hex and
			// the exponent as hex with its leading zeros trimmed.
			var p = server.ExportParameters(false);
			RSACryptographyFactory.Current = new PlatformRsa();
			var keyReply = "{\"result\":{\"keyId\":\"key-7\",\"key\":{\"n\":\"" + Convert.ToHexString(p.Modulus).ToLowerInvariant()
				+ "\",\"e\":\"" + Convert.ToHexString(p.Exponent).TrimStart('0') + "\"}}}";
			var key = (IEncryptionKey)await VizPortalResponseReader.ReadPublicKeyResponse(
				new HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = new StringContent(keyReply) });

			// Non-ASCII characters show that the password is encoded as UTF-8 before encryption,
			// matching the decoding at the end.
			const string password = "pässwörd €1";
			var login = new LoginRequestMessage("ann", key.Encrypt(password), key.KeyIdentifier).Accept(
				RequestFormatterFactoryHelper.CreateRequestFormatterFactory(new ServerUri("reports.example.com"), new AuthInfo())("finance")).RequestMessage;
			var body = JObject.Parse(await login.Content.ReadAsStringAsync())["params"];

			Assert.Equal("key-7", (string)body["keyId"]);
			// The cipher is sent as hex in encryptedPassword.
			var cipher = Convert.FromHexString((string)body["encryptedPassword"]);
			Assert.Equal(password, Encoding.UTF8.GetString(server.Decrypt(cipher, RSAEncryptionPadding.Pkcs1)));
		}
	}
}
