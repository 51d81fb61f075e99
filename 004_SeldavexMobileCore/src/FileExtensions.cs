/*
 * Reads and writes whole files reached through IFile, as raw text or as JSON-serialized objects.
 * Each method opens its own stream, checks for cancellation once the open completes, and disposes
 * the stream before returning. The object methods share one settings instance. On writes it
 * records each value's type name, and on reads it resolves those names through a nested binder
 * that accepts only a limited set of types. JSON and cast failures reach callers as
 * FormatException naming the target type and file path.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Seldavex.Mobile.Core
{
	// Reads and writes file contents.  Objects stored in the file system are
	// auto-serialized as JSON.
    public static class FileExtensions
    {
        /// <summary>
        /// Reads the stream through a StreamReader with its default encoding handling and returns
        /// everything to the end.
        /// </summary>
        public static async Task<string> ReadAllText(this IFile file, CancellationToken cancellationToken)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }
            using (Stream stream = await file.OpenStream(OpenOption.ReadOnly, cancellationToken).ConfigureAwait(false))
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (StreamReader reader = new StreamReader(stream))
                {
                    return await reader.ReadToEndAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Replaces the file's contents with the given text; a null string is rejected rather than
        /// treated as empty.
        /// </summary>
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
                // The stream is opened read-write, so the old bytes stay in place; truncating
                // first means a 4-character write over a 10-character file leaves 4 characters,
                // not 4 new ones followed by 6 stale ones.
                stream.SetLength(0);
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    await writer.WriteAsync(contents).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// TypeNameHandling.All writes a $type entry for every object and collection, so a stored
        /// value can be read back as its runtime subtype. ReferenceLoopHandling.Ignore skips any
        /// property that points back to an object already being serialized.
        /// </summary>
        private static JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.All,
            SerializationBinder = new StoredTypesBinder()
        };

        // The type names in a file are followed only to the app's own types, strings and
        // primitives, and arrays and generic collections of them.
        private sealed class StoredTypesBinder : ISerializationBinder
        {
            private readonly DefaultSerializationBinder binder = new DefaultSerializationBinder();

            /// <summary>
            /// Lets the default binder resolve the name, then throws if the resolved type fails
            /// IsStoredType, which stops deserialization of that value.
            /// </summary>
            public Type BindToType(string assemblyName, string typeName)
            {
                var type = binder.BindToType(assemblyName, typeName);
                if (!IsStoredType(type))
                {
                    throw new JsonSerializationException(string.Format("Type {0} is not a stored object type", type));
                }
                return type;
            }

            /// <summary>
            /// Names are written exactly as the default binder writes them; the type check runs
            /// only when reading.
            /// </summary>
            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                binder.BindToName(serializedType, out assemblyName, out typeName);
            }

            /// <summary>
            /// Arrays are judged by their element type, so int[][] reduces to int.
            /// </summary>
            private static bool IsStoredType(Type type)
            {
                if (type.IsArray)
                {
                    return IsStoredType(type.GetElementType());
                }
                var known = type.IsPrimitive || type == typeof(string) || type.Namespace == "System.Collections.Generic"
                    || (type.Namespace ?? "").StartsWith("Seldavex.", StringComparison.Ordinal);
                // Each generic argument must pass as well. List<string> and Dictionary<string,
                // int> are accepted; Dictionary<string, Uri> is rejected because Uri's namespace
                // is System.
                return known && type.GetGenericArguments().All(IsStoredType);
            }
        }

        /// <summary>
        /// The $type in the file can name a different accepted type than T. The cast then throws
        /// InvalidCastException, which is wrapped below.
        /// </summary>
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
                        return (T)JsonSerializer.Create(settings)
                            .Deserialize(reader, typeof(T));
                    }
                }
            }
            catch (JsonException e)
            {
                // Parse errors and binder rejections both arrive here as JsonException subclasses.
                throw new FormatException(string.Format("Exception reading object of type {0}, from file {1}: {2}",
                    typeof(T).Name, file.FilePath, e.Message), e);
            }
            catch (InvalidCastException e)
            {
                throw new FormatException(string.Format("Exception reading object of type {0}, from file {1}: {2}",
                    typeof(T).Name, file.FilePath, e.Message), e);
            }
        }

        /// <summary>
        /// Null items are rejected, so a file written here never holds a bare JSON null.
        /// </summary>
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
                    // Truncation works as in WriteAllText, so shorter JSON does not leave the tail
                    // of an older, longer object behind it.
                    stream.SetLength(0);
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        // Serialization is synchronous; the writer flushes to the stream when it
                        // is disposed at the end of the using block.
                        JsonSerializer.Create(settings).Serialize(writer, item);
                    }
                }
            }
            catch (JsonException e)
            {
                throw new FormatException(string.Format("Exception writing object of type {0}, to file {1}: {2}",
                    typeof(T).Name, file.FilePath, e.Message), e);
            }
        }
    }
}
