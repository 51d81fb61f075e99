/*
 * Converts AuthenticationResult objects to and from JSON strings with Json.NET, using one
 * serializer per instance built from static settings shared by all instances.
 */
using Newtonsoft.Json;
using System.IO;

namespace Seldavex.Mobile.Client
{
    public class AuthenticationResultDeserializer
    {
        /// <summary>
        /// With ReferenceLoopHandling.Ignore, a property pointing back to an object already being
        /// serialized is skipped instead of causing an exception.
        /// </summary>
        private static JsonSerializerSettings settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
        private readonly JsonSerializer serializer;

        public AuthenticationResultDeserializer()
        {
            serializer = JsonSerializer.Create(settings);
        }

        public string Serialize(AuthenticationResult result)
        {
            using (var writer = new StringWriter())
            using (var jsonWriter = new JsonTextWriter(writer))
            {
                serializer.Serialize(jsonWriter, result);
                // The text is taken from the StringWriter before the using blocks dispose both
                // writers.
                return writer.ToString();
            }
        }

        public AuthenticationResult Deserialize(string authenticationString)
        {
            using (var sr = new StringReader(authenticationString))
            using (var reader = new JsonTextReader(sr))
                return serializer.Deserialize<AuthenticationResult>(reader);
        }
    }
}
