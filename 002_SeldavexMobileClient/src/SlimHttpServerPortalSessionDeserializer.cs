/*
 * Converts ServerPortalConnectionInfo to and from JSON strings. It uses one Newtonsoft
 * JsonSerializer per instance, built from static settings that skip reference loops instead of
 * throwing.
 */
namespace Seldavex.Mobile.Client
{
    using System.IO;
    using Newtonsoft.Json;

    public sealed class SlimHttpServerPortalSessionDeserializer : ISlimServerPortalSessionDeserializer
    {
        private readonly JsonSerializer serializer;
        /// <summary>
        /// Ignore drops a property whose value would loop back to an object already being written,
        /// so a cyclic graph yields JSON instead of an exception.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings 
                                                                    { 
                                                                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                                                                    };
        
        public SlimHttpServerPortalSessionDeserializer()
        {
            this.serializer = JsonSerializer.Create(settings);
        }

        public string Serialize(ServerPortalConnectionInfo info)
        {
            using (var stringWriter = new StringWriter())
            using (var writer = new JsonTextWriter(stringWriter))
            {
                this.serializer.Serialize(writer, info);
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// A null string makes the StringReader constructor throw ArgumentNullException.
        /// </summary>
        public ServerPortalConnectionInfo Deserialize(string sessionInfo)
        {
            using (var stringReader = new StringReader(sessionInfo))
            using (var reader = new JsonTextReader(stringReader))
            {
                return this.serializer.Deserialize<ServerPortalConnectionInfo>(reader);
            }
        }
    }
}
