/*
 * Keeps a non-null SAML authentication address and classifies other addresses as SAML success,
 * failure or neither by looking for fixed path fragments.
 */
using System;

namespace Seldavex.Mobile.Client
{
	public sealed class SamlAuthenticationInfo
    {
        private const string SamlSuccessUrlFragment = "/auth/saml_success";
        private const string SamlFailureUrlFragment = "/auth/saml_failure";
		private readonly Uri authenticationUrl;

		public SamlAuthenticationInfo(Uri authenticationUrl) {
			if (authenticationUrl == null)
				throw new ArgumentNullException("authenticationUrl");

			this.authenticationUrl = authenticationUrl;
		}

		public Uri AuthenticationUrl { get { return authenticationUrl; }  }

		public SamlUrlStatus SamlStatusForUrl(Uri requestUri) {
		    // Null and relative URIs give None, since reading AbsoluteUri on a relative Uri
		    // throws.
		    if (requestUri != null && requestUri.IsAbsoluteUri)
		    {
		        // A case-sensitive substring match anywhere in the address; success is tested
		        // first, so an address containing both fragments counts as Success.
		        if (requestUri.AbsoluteUri.Contains(SamlSuccessUrlFragment))
		            return SamlUrlStatus.Success;

                if (requestUri.AbsoluteUri.Contains(SamlFailureUrlFragment))
                    return SamlUrlStatus.Failure;
		    }

		    return SamlUrlStatus.None;
		}

	}
}
