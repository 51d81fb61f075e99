/*
 * Pairs a cached viz document file with its version number; the file is required, and both values
 * are read-only.
 */
using System;

namespace Seldavex.Mobile.Core
{
	public sealed class VizDocument
	{
		public IFile File { get; }
		public long Version { get; }

		public VizDocument(IFile file, long version)
		{
			if (file == null)
			{
				throw new ArgumentNullException(nameof(file));
			}

			File = file;
			Version = version;
		}
	}
}
