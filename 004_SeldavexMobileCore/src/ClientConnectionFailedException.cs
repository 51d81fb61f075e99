/*
 * A sealed ClientException subtype for failed connections; each constructor only forwards its
 * message, inner exception and ClientErrorCode to the base class.
 */
using System;

namespace Seldavex.Mobile.Core
{
	public sealed class ClientConnectionFailedException : ClientException
	{
		public ClientConnectionFailedException(ClientErrorCode clientErrorCode) : base(clientErrorCode)
		{
		}

		/// <summary>
		/// The error code may be left out here, and it then defaults to
		/// ClientErrorCode.Unspecified.
		/// </summary>
		public ClientConnectionFailedException(string message, ClientErrorCode clientErrorCode = ClientErrorCode.Unspecified) : base(message,
			clientErrorCode)
		{
		}

		public ClientConnectionFailedException(string message, Exception innerException,
			ClientErrorCode clientErrorCode) : base(message, innerException, clientErrorCode)
		{
		}
	}
}
