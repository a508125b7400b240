/*
 * Writes a Dictionary<TKey, TValue> as a JSON array of key/value entries instead of a JSON object,
 * so keys go through the serializer like values; ReadJson reverses this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Structure.ULDAccessories.Shared
{
    public class DeepDictionaryConverter<TKey, TValue> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Matches only this exact closed type, not subclasses.
            return objectType == typeof(Dictionary<TKey, TValue>);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var dict = (Dictionary<TKey, TValue>)value;
            serializer.Serialize(writer, dict.ToList());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var keyValuePairs = serializer.Deserialize<KeyValuePair<TKey, TValue>[]>(reader);
            // A key repeated in the array makes ToDictionary throw.
            return keyValuePairs.ToDictionary(kv => kv.Key, kv => kv.Value);
        }
    }
}
