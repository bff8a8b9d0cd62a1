/*
 * Converts between JSON text and an object tree through a new JsonTextReader or JsonTextWriter per
 * call; Deserialize<T> maps null to default(T), otherwise casts directly.
 */
namespace Swift.Lib
{
	/// <summary>
	/// json文本形式数据
	/// </summary>
	public class JsonText
	{
		public static object Deserialize(string jsonText)
		{
			var reader = new JsonTextReader(jsonText);
			return reader.Decode();
		}

		public static T Deserialize<T>(string jsonText)
		{
			var o = Deserialize(jsonText);
			if (o == null)
				return default(T);
			return (T)o;
		}

		public static string Serialize(object v)
		{
			var writer = new JsonTextWriter();
			return writer.Encode(v);
		}
	}
}
