/*
 * A request message for the getSiteSamlLoginInfo method that carries a required username. The
 * visitor turns it into the actual request.
 */
using System;
using Seldavex.Mobile.Core;

namespace Seldavex.Mobile.Client
{
	public class SiteSamlLoginInfoRequestMessage : IRequestMessage
	{
		static readonly string JsonMethodName = "getSiteSamlLoginInfo";
		readonly ServerUri serverUri;

		public SiteSamlLoginInfoRequestMessage (ServerUri serverUri, string username)
		{
			if (serverUri == null) {
				throw new ArgumentNullException (nameof (serverUri));
			}
			if (username == null) {
				throw new ArgumentNullException (nameof (username));
			}

			this.serverUri = serverUri;
			Username = username;
		}

		public string MethodName {
			get { return JsonMethodName;}
		}

		public string Username { get; }

		/// <summary>
		/// The username is written to the debug log together with the server display name before
		/// dispatching.
		/// </summary>
		public TResult Accept<TResult> (IRequestMessageVisitor<TResult> visitor)
		{
			Log.Debug (
				"SiteSamlLoginInfoRequestMessage",
				"Getting SiteSamlLoginInfo for {0} from {1}",
				Username,
				serverUri.ServerDisplayName
			);

			return visitor.Visit (this);
		}
	}
}
