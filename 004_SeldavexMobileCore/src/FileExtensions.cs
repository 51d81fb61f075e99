/*
 * Extension methods read and write an IFile's whole contents, either as text or as a
 * JSON-serialized object. Each call opens one stream through IFile.OpenStream and disposes it
 * before returning. Reads open the file read-only. Writes open it read-write and truncate it to
 * zero length first, so the file ends up holding exactly the new contents. The object methods
 * share one settings instance and turn serializer failures into a FormatException that names the
 * type and the file path. Cancellation is checked when opening and again right after, but not
 * during the read or write itself.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;

namespace Seldavex.Mobile.Core
{
	// Reads and writes file contents.  Objects stored in the file system are
	// auto-serialized as JSON.
    public static class FileExtensions
    {
        public static async Task<string> ReadAllText(this IFile file, CancellationToken cancellationToken)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }
            using (Stream stream = await file.OpenStream(OpenOption.ReadOnly, cancellationToken).ConfigureAwait(false))
            {
                // The token is checked again once the open completes, so a cancel that arrives
                // while opening still stops before any reading.
                cancellationToken.ThrowIfCancellationRequested();
                using (StreamReader reader = new StreamReader(stream))
                {
                    return await reader.ReadToEndAsync().ConfigureAwait(false);
                }
            }
        }

        public static async Task WriteAllText(this IFile file, string contents, CancellationToken cancellationToken)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }
            if (contents == null)
            {
                throw new ArgumentNullException(nameof(contents));
            }

            using (Stream stream = await file.OpenStream(OpenOption.ReadWrite, cancellationToken).ConfigureAwait(false))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Truncating stops old bytes from surviving a shorter write: writing "hi" over
                // "hello world" without it would leave "hillo world".
                stream.SetLength(0);
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    await writer.WriteAsync(contents).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// TypeNameHandling.All writes a $type entry for every object, so derived types come back
        /// as themselves on read. ReferenceLoopHandling.Ignore drops properties that lead back into
        /// an object already being written, instead of failing.
        /// </summary>
        private static JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.All
        };

        public static async Task<T> ReadObject<T>(this IFile file, CancellationToken cancellationToken = default)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            try
            {
                using (Stream stream = await file.OpenStream(OpenOption.ReadOnly, cancellationToken).ConfigureAwait(false))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // A new serializer is built per call with the shared settings. The cast
                        // throws InvalidCastException when the $type in the file names a type not
                        // assignable to T, and the handler below reports that as a
                        // FormatException.
                        return (T)JsonSerializer.Create(settings)
                            .Deserialize(reader, typeof(T));
                    }
                }
            }
            catch (JsonException e)
            {
                throw new FormatException(string.Format("Exception reading object of type {0}, from file {1}: {2}",
                    typeof(T).Name, file.FilePath, e.Message), e);
            }
            catch (InvalidCastException e)
            {
                throw new FormatException(string.Format("Exception reading object of type {0}, from file {1}: {2}",
                    typeof(T).Name, file.FilePath, e.Message), e);
            }
        }

        public static async Task WriteObject<T>(this IFile file, T item, CancellationToken cancellationToken = default)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            try
            {
                using (Stream stream = await file.OpenStream(OpenOption.ReadWrite, cancellationToken).ConfigureAwait(false))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The file is truncated the same way as in WriteAllText. The writer is
                    // disposed, and so flushed, before the stream is.
                    stream.SetLength(0);
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        JsonSerializer.Create(settings).Serialize(writer, item);
                    }
                }
            }
            catch (JsonException e)
            {
                // Only serializer failures are wrapped; I/O and cancellation exceptions pass
                // through unchanged.
                throw new FormatException(string.Format("Exception writing object of type {0}, to file {1}: {2}",
                    typeof(T).Name, file.FilePath, e.Message), e);
            }
        }
    }
}
