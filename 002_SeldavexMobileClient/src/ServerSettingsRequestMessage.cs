/*
 * A request message for the unauthenticated server settings method. The SAML resolver reads the
 * SAML entity id as a Uri from its reply.
 */
using System;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
	public class ServerSettingsRequestMessage : IRequestMessage
	{
		public static readonly string JsonMethodName = "getServerSettingsUnauthenticated";

		readonly ServerUri serverUri;

		public ServerSettingsRequestMessage (ServerUri serverUri)
		{
			if (serverUri == null) {
				throw new ArgumentNullException (nameof (serverUri));
			}

			this.serverUri = serverUri;
		}

		public string MethodName {
			get { return JsonMethodName;}
		}

		/// <summary>
		/// This logs the server display name, then calls the visitor overload for this type; the
		/// visitor decides how the request is sent.
		/// </summary>
		public TResult Accept<TResult> (IRequestMessageVisitor<TResult> visitor)
		{
			Log.Debug (
				"ServerSettingsRequestMessage",
				"Getting SamlServiceEntityId from {0}.",
				serverUri.ServerDisplayName
			);

			return visitor.Visit (this);
		}

	}
}
