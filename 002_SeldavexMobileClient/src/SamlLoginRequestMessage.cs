/*
 * A request message carrying a non-null SAML authentication address and a flag that defaults to
 * false; visitors receive it through their matching Visit overload.
 */
using System;
using Seldavex.Mobile.Core;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Client
{
	public sealed class SamlLoginRequestMessage : IRequestMessage
	{
		private readonly Uri authenticationUrl;
		private readonly bool differsFromOriginalUrl;

		public SamlLoginRequestMessage(Uri authenticationUrl, bool differsFromOriginalUrl = false) {
			if (authenticationUrl == null)
				throw new ArgumentNullException("authenticationUrl");

			this.authenticationUrl = authenticationUrl;
			// The flag is stored as passed; this class never computes it.
			this.differsFromOriginalUrl = differsFromOriginalUrl;
		}
		
		public Uri AuthenticationUrl => this.authenticationUrl;
        public bool DiffersFromOriginalUrl => this.differsFromOriginalUrl;

        public TResult Accept<TResult>(IRequestMessageVisitor<TResult> visitor) => visitor.Visit(this);
	}
}
