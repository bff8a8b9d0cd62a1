// Stand-in for the JsonFx library's JsonFx.Json.JsonWriter; Newtonsoft.Json writes the text.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    /// <summary>
    /// Writes objects as compact JSON text.
    /// </summary>
    public class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
