using System.Net;
using System.Net.Security;

namespace Seldavex.Mobile.Client.Http
{
	public static class CertificateValidation
	{
		/// <summary>
		/// Accepts a server certificate only when the platform's own checks found no error.
		/// </summary>
		public static void InstallValidationCallback()
		{
			ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => errors == SslPolicyErrors.None;
		}
	}
}
