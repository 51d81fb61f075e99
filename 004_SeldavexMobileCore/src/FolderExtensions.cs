/*
 * Copies every file under a folder, recursively, into the same relative location under a target
 * folder. All copies start at once and are awaited together. Missing destination folders and files
 * are created as needed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Seldavex.Mobile.Core
{
    public static class FolderExtensions
    {
        public static async Task CopyTo(this IFolder folder, IFolder targetFolder, CancellationToken cancellationToken)
        {
            var fileIOTasks = folder.GetFiles(true, "*")
                .Select(async file =>
                {
                    var sourcePath = file.FilePath; 
                    // Strips the source folder path plus one separator. Example: folder /a and
                    // file /a/b/c.txt give b/c.txt, whose directory is b.
                    var relativePath = file.FilePath.Substring(folder.FolderPath.Length + 1);
                    var relativeDirectory = Path.GetDirectoryName(relativePath);
                    var destinationDirectoryPath = Path.Combine(targetFolder.FolderPath, relativeDirectory);
                    var destinationDirectory = targetFolder.GetFolder(relativeDirectory, CreateOption.IfNeeded);
                    // A folder that can't be obtained fails this file's task with IOException; the
                    // other copies keep running.
                    if (destinationDirectory == null)
                    {
                        throw new IOException($"Failed to create destination folder for copying: {destinationDirectoryPath}");
                    }

                    var destinationFile = destinationDirectory.GetFile(Path.GetFileName(relativePath), CreateOption.IfNeeded);
                    if (destinationFile == null)
                    {
                        throw new IOException($"Failed to copy file from {sourcePath} to {Path.Combine(destinationDirectoryPath, Path.GetFileName(relativePath))}");
                    }

                    // The token reaches only the stream opening, not the byte copy below.
                    using (var sourceStream = await folder.GetFile(relativePath).OpenStream(OpenOption.ReadOnly, cancellationToken).ConfigureAwait(false))
                    using (var destinationStream = await destinationFile.OpenStream(OpenOption.ReadWrite, cancellationToken).ConfigureAwait(false))
                    {
                        await sourceStream.CopyToAsync(destinationStream).ConfigureAwait(false);
                        // Truncates an existing destination that was longer than the new content,
                        // so no old bytes remain after the copied data.
                        destinationStream.SetLength(destinationStream.Position);
                    }
                });

            // Completes after every copy finishes; if any failed, the awaited task rethrows the
            // first failure.
            await Task.WhenAll(fileIOTasks).ConfigureAwait(false);
        }
    }
}
