/*
 * Client exception that carries the ServerNotSupported error code and the server's URI; each
 * constructor passes the message and inner exception on to ClientException and records the URI.
 */
using System;

namespace Seldavex.Mobile.Core
{
	public class ServerNotSupportedException: ClientException
	{
		public Uri ServerUri { get; private set; }

		public ServerNotSupportedException(Uri serverUri): base(ClientErrorCode.ServerNotSupported)
		{
			ServerUri = serverUri;
		}

		public ServerNotSupportedException(Uri serverUri, string message): base(message, ClientErrorCode.ServerNotSupported)
		{
			ServerUri = serverUri;
		}

		public ServerNotSupportedException(Uri serverUri, string message, Exception innerException): base(message, innerException, ClientErrorCode.ServerNotSupported)
		{
			ServerUri = serverUri;
		}
	}
}
