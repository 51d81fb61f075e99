/*
 * Holds the process-wide root and temporary IFolder instances, which stay null until assigned.
 */
using Newtonsoft.Json;

namespace Seldavex.Mobile.Core
{
	// Global access to file system, with direct pointers into the root and temp folders.
    public static class FileSystem
    {
        public static IFolder RootFolder { get; set; }

        public static IFolder TempFolder { get; set; }
    }
}
