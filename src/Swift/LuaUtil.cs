/*
 * Turns .NET values into Lua source literals and reads JSON into objects through JsonFx.
 */
using JsonFx.Json;

namespace Swift
{
	public class LuaUtil
	{
        // 将值转为适合lua的代码
        // string是带双引号的一个字符串
        public static string Param2LuaCode(object v)
        {
            if (v == null)
            {
                return "nil";
            }
            if (v is string)
            {
                string tmp = v.ToString();
                // Backslashes are escaped first so the backslashes added by the later replacements
                // are not doubled; a"b becomes "a\"b".
                tmp = tmp.Replace("\\", "\\\\");
                tmp = tmp.Replace("\"", "\\\"");
                tmp = tmp.Replace("\r", "\\r");
                tmp = tmp.Replace("\n", "\\n");
                return "\"" + tmp + "\"";
            }
            if (v is bool)
            {
                return (bool)v ? "true" : "false";
            }
            return v.ToString();
        }

        // 将值转为适合lua的代码，采用json库实现
        // 方便Lua识别的Json字符串，对象作为Table,数组作为List
        public static string Object2LuaCode(object v)
        {
            // The JSON text goes through Param2LuaCode, so the result is a quoted Lua string
            // holding the JSON, for example "{\"a\":1}", which the Lua side still has to decode.
            return Param2LuaCode(JsonWriter.Serialize(v));
        }

        public static T Json2Object<T>(string json)
        {
            return JsonReader.Deserialize<T>(json);
        }
    }
}
