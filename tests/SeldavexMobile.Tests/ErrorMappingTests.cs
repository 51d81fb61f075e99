/*
 * Runs made-up server error bodies through the login request's response reader, as sign-in reads
 * them. It checks the ClientErrorCode that results and the localized message mapped to that code.
 * No device or server is needed, so the class is outside the "app" collection.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Seldavex.Mobile.Client;
using Seldavex.Mobile.Client.Http;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Resources;
using Xunit;

namespace Seldavex.Mobile.Tests
{
	public class ErrorMappingTests
	{
		// Reads a server error reply through the login request's own reader, as sign-in does.
		static Task<ClientException> SignInReply(string errors)
		{
			// Accept pairs the login request with the formatter for site "finance", giving the
			// request message and the reader that belongs to it.
			var pair = new LoginRequestMessage("ann", new byte[] { 1 }, "k").Accept(
				RequestFormatterFactoryHelper.CreateRequestFormatterFactory(new ServerUri("reports.example.com"), new AuthInfo())("finance"));
			// The status is 200, so the error code can only come from the errors array in the
			// body.
			var response = new HttpResponseMessage(System.Net.HttpStatusCode.OK) { RequestMessage = pair.RequestMessage, Content = new StringContent("{\"result\":{\"errors\":[" + errors + "]}}") };
			return Assert.ThrowsAnyAsync<ClientException>(() => pair.ResponseReader.ProcessResponse(response));
		}

		/// <summary>
		/// A code the mapping does not know, such as 99999, falls back to ServerErrorMessage and
		/// the generic message.
		/// </summary>
		[Theory]
		[InlineData(16, ClientErrorCode.AuthenticationFailed, "LoginBadCredentials")]
		[InlineData(10028, ClientErrorCode.SiteUnlicensedForUser, "LoginSiteNoAccess")]
		[InlineData(10029, ClientErrorCode.SiteSuspended, "LoginSiteSuspended")]
		[InlineData(10030, ClientErrorCode.SiteLocked, "LoginSiteLocked")]
		[InlineData(99999, ClientErrorCode.ServerErrorMessage, "UnknownError")]
		public async Task ServerErrorCodeBecomesClientCodeAndMessage(int serverCode, ClientErrorCode expected, string resourceId)
		{
			var e = await SignInReply("{\"code\":" + serverCode + ",\"message\":\"m\"}");
			Assert.Equal(expected, e.ErrorCode);
			var message = ClientExceptionErrorCodeMapper.MapErrorCodeToErrorMessage(e.ErrorCode);
			Assert.False(string.IsNullOrEmpty(message));
			Assert.Equal(Strings.GetString(resourceId), message);
		}

		[Fact]
		public async Task TwoErrorsAreAnInvalidResponse()
		{
			// Two errors in one reply are not mapped one by one; the whole reply counts as
			// invalid.
			var e = await SignInReply("{\"code\":16,\"message\":\"a\"},{\"code\":10030,\"message\":\"b\"}");
			Assert.Equal(ClientErrorCode.ServerInvalidResponse, e.ErrorCode);
		}
	}
}
