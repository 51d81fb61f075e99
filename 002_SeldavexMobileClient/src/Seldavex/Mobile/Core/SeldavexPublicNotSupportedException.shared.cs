/*
 * Server-not-supported exception whose ServerUri is the same fixed public server URI whichever of
 * its three constructors is used.
 */
using System;

namespace Seldavex.Mobile.Core
{
	public sealed class SeldavexPublicNotSupportedException: ServerNotSupportedException
	{
		public SeldavexPublicNotSupportedException(): base(SeldavexPublicUri)
		{
		}

		public SeldavexPublicNotSupportedException(string message): base(SeldavexPublicUri, message)
		{
		}

		public SeldavexPublicNotSupportedException(string message, Exception innerException): base(SeldavexPublicUri, message, innerException)
		{
		}

		private static readonly Uri SeldavexPublicUri = new Uri("https://gallery.example");
	}
}
