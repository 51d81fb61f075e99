/*
 * JSON converter that reads any value as a List<T> and writes values with the serializer's default
 * handling.
 */
namespace Seldavex.Mobile.Core
{
    using Domain;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class ConcreteListTypeConverter<T> : JsonConverter
    {

        public override bool CanConvert(System.Type objectType)
        {
            // Claims every type, yet ReadJson always returns a List<T>, so the target type must
            // accept one.
            return true;
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<List<T>>(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
