/*
 * Converts objects to and from UTF-8 JSON text with DataContractJsonSerializer, going through an
 * in-memory stream in both directions. The shims use FileSerializer to build their reply strings,
 * and Deserializer does the reverse for a known target type.
 */
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;

namespace Seldavex.Mobile.Test.Shims
{
    /// <summary>
    /// Wrapper over the DataContract Json Serializers
    /// </summary>
    public class JsonSerializer
    {
        /// <summary>
        /// Serializes by the runtime type of data, not by T, so a value passed as a base type keeps
        /// its derived members. A null data fails at GetType.
        /// </summary>
        public static string FileSerializer<T>(T data) 
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(data.GetType());
            string retVal = "";
            using (MemoryStream ms = new MemoryStream())
            {
                serializer.WriteObject(ms, data);
                byte[] json = ms.ToArray();
                retVal = Encoding.UTF8.GetString(json, 0, json.Length);                
            }
            return retVal;
        }

        public static T Deserializer<T>(string jsonString) 
        {
            T obj;
            // Uses typeof(T), so the JSON is read against T's members whatever type produced it.
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
            {
                // Deserialize the data and read it from the instance.
                obj = (T)ser.ReadObject(stream);
            }
            return obj;
        }
    }
}
