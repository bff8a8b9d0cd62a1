using System;
using Newtonsoft.Json;

namespace Swift.Lib
{
    /// <summary>
    /// Writes Dbase and other dictionaries as JSON objects, lists and arrays as JSON arrays, and
    /// primitives as themselves, with Newtonsoft.Json; a Float is written as its number.
    /// </summary>
    public class JsonTextWriter
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            Converters = { new FloatConverter() },
        };

        public string Encode(object v)
        {
            return JsonConvert.SerializeObject(v, settings);
        }

        private class FloatConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(Float);
            }

            public override bool CanRead
            {
                get { return false; }
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue(((Float)value).db_value);
            }
        }
    }
}
