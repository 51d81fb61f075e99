/*
 * Detects a missing-directory IOException by its HResult rather than by its type, and accepts any
 * exception reference, null included.
 */
using System;
using System.IO;

namespace Seldavex.Mobile.Core
{
	// HResult for a DirectoryNotFoundException:
	// 0x80070003(ERROR_PATH_NOT_FOUND - The system cannot find the path specified)
	// https://msdn.microsoft.com/en-us/library/windows/desktop/ms681382(v=vs.85).aspx
	public static class IOExceptionExtensions
	{
		/// <summary>
		/// The hex value is larger than int.MaxValue, so unchecked reinterprets its bits as the
		/// negative int that HResult holds.
		/// </summary>
		private const int DirectoryNotFoundHResult = unchecked((int) 0x80070003);

		public static bool IsDirectoryNotFoundException(this IOException exception)
		{
			if (exception == null) return false;

			return exception.HResult == DirectoryNotFoundHResult;
		}

		public static bool IsDirectoryNotFoundException(this Exception exception)
		{
			// The as cast yields null for anything that is not an IOException, and the other
			// overload returns false for null.
			return (exception as IOException).IsDirectoryNotFoundException();
		}
	}
}
