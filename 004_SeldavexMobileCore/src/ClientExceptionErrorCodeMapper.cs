/*
 * Turns a ClientErrorCode into user-facing text taken from the Strings resources, using one switch
 * that falls back to a generic unknown-error message.
 */
using Seldavex.Mobile.Resources;

namespace Seldavex.Mobile.Core
{
	public class ClientExceptionErrorCodeMapper
	{
		/// <summary>
		/// Every path through the switch assigns one resource string, so the initial empty value is
		/// always overwritten before it is returned.
		/// </summary>
		public static string MapErrorCodeToErrorMessage(ClientErrorCode errorCode)
		{
			var errorMessage = "";
			switch (errorCode)
			{
				case ClientErrorCode.AuthenticationFailed:
					errorMessage = Strings.LoginBadCredentials;
					break;
				case ClientErrorCode.SiteSuspended:
					errorMessage = Strings.LoginSiteSuspended;
					break;
				case ClientErrorCode.SiteLocked:
					errorMessage = Strings.LoginSiteLocked;
					break;
				// A missing site user and a user with no license on the site both get the same
				// no-access message.
				case ClientErrorCode.SiteUserNotFound:
				case ClientErrorCode.SiteUnlicensedForUser:
					errorMessage = Strings.LoginSiteNoAccess;
					break;
				case ClientErrorCode.KerberosAuthenticationFailed:
					errorMessage = Strings.LoginIntegratedFailureMessage;
					break;
				case ClientErrorCode.SiteUnvisited:
					errorMessage = Strings.LoginSiteUnvisited;
					break;
				case ClientErrorCode.SamlAuthenticationFailed:
					errorMessage = Strings.LoginSAMLFailureMessage;
					break;
				case ClientErrorCode.SamlConnectionFailed:
					errorMessage = Strings.LoginConnectSAMLFailureMessage;
					break;
				case ClientErrorCode.ServerNotFound:
					errorMessage = Strings.SwitchSiteNoServerFound;
					break;
				case ClientErrorCode.SystemUserNotFound:
					errorMessage = Strings.UserNotFound;
					break;
				case ClientErrorCode.ProxyAuthenticationNeeded:
					errorMessage = Strings.ProxyAuthNeededErrorMessage;
					break;
				// Any code not listed above, ClientErrorCode.Unspecified included, gets the
				// generic unknown-error text.
				default:
					errorMessage = Strings.UnknownError;
					break;
			}
			return errorMessage;
		}
	}
}
