// Stand-in for the JsonFx library's JsonFx.Json.JsonReader; Newtonsoft.Json reads the text.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    /// <summary>
    /// Reads JSON text into objects of a given type.
    /// </summary>
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}
