/*
 * Turns JSON text into the plain values that the Dbase Query getters read, by letting
 * Newtonsoft.Json build a token tree and then walking it once in ToObject.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Swift.Lib
{
    /// <summary>
    /// Parses JSON text with Newtonsoft.Json into Dbase (objects), List&lt;object&gt; (arrays),
    /// int (or long when it does not fit), double, string, bool and null. Date-like strings stay
    /// strings. Empty text gives null.
    /// </summary>
    public class JsonTextReader
    {
        private string text;

        public JsonTextReader(string text)
        {
            this.text = text;
        }

        public object Decode()
        {
            if (this.text == null)
                return null;
            using (var reader = new Newtonsoft.Json.JsonTextReader(new StringReader(this.text)))
            {
                // Without this setting, Newtonsoft.Json would parse date-like strings into
                // DateTime values.
                reader.DateParseHandling = DateParseHandling.None;
                // Read returns false when the text holds no token, such as empty or
                // whitespace-only text, so that case gives null.
                if (!reader.Read())
                    return null;
                return ToObject(JToken.ReadFrom(reader));
            }
        }

        private static object ToObject(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dbase db = new Dbase();
                    foreach (var p in (JObject)token)
                    {
                        db.Set(p.Key, ToObject(p.Value));
                    }
                    return db;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (var e in (JArray)token)
                    {
                        list.Add(ToObject(e));
                    }
                    return list;
                case JTokenType.Integer:
                    // Integers arrive as long; only those within int range are narrowed, so 42
                    // becomes int 42 while 3000000000 stays long.
                    object v = ((JValue)token).Value;
                    if (v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue)
                        return (int)(long)v;
                    return v;
                // Covers Float, String, Boolean and Null tokens; a JSON null's Value is null.
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
