/*
 * Entry points that turn JSON text into objects through JsonTextReader, and objects back into text
 * through JsonTextWriter.
 */
namespace CybeLia
{
    public class JsonText
    {
        public static object Deserialize(string jsonText)
        {
            return new JsonTextReader(jsonText).Decode();
        }

        public static T Deserialize<T>(string jsonText)
        {
            object obj2 = Deserialize(jsonText);
            if (obj2 == null)
            {
                return default(T);
            }
            // A decoded value that is not a T throws InvalidCastException here; only null becomes
            // default(T).
            return (T) obj2;
        }

        public static string Serialize(object v)
        {
            return new JsonTextWriter().Encode(v);
        }
    }
}
