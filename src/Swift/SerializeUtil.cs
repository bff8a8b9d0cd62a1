using System.Text;
using Newtonsoft.Json;
using Swift.Lib;

namespace Swift
{
    /// <summary>
    /// Reads config data written either as FastJson binary (bytes starting "FJSN") or as UTF-8
    /// JSON text.
    /// </summary>
    public static class SerializeUtil
    {
        /// <summary>
        /// Null bytes give default(T).
        /// </summary>
        public static T BinaryDeserialize<T>(byte[] bytes)
        {
            if (bytes == null)
                return default(T);
            if (FastJson.IsFastJson(bytes))
                return FastJson.BinaryDeserialize<T>(bytes);
            return Deserialize<T>(new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'));
        }

        /// <summary>
        /// A Dbase (or object) target is decoded by JsonText, so whole numbers come back as int as
        /// the Query* getters expect; any other type is filled by Newtonsoft.Json.
        /// </summary>
        public static T Deserialize<T>(string text)
        {
            if (typeof(T).IsAssignableFrom(typeof(Dbase)))
                return JsonText.Deserialize<T>(text);
            return JsonConvert.DeserializeObject<T>(text);
        }
    }
}
