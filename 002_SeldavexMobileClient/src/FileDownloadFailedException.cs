using System;

namespace Seldavex.Mobile.Client
{
	/// <summary>
	/// Exception thrown by the client library when a file download fails for any reason.
	/// </summary>
	/// <remarks>
	/// For File API <c>excerpt</c> commands, these exceptions are thrown directly from
	/// the <see cref="IServerPortal.ExecuteFileApiCommand"/> method. For File API
	/// <c>content</c> commands, these exceptions are thrown by the progress observable
	/// returned by the same method.
	/// </remarks>
	public class FileDownloadFailedException : Exception
	{
		/// <summary>
		/// Standard constructor set. For excerpt commands it is thrown directly, while for content
		/// commands it arrives through the progress observable.
		/// </summary>
		public FileDownloadFailedException() { }
		public FileDownloadFailedException(string message) : base(message) { }
		public FileDownloadFailedException(string message, Exception innerException) : base(message, innerException) { }
	}
}
