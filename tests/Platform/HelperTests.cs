/*
 * Checks LuaUtil's conversions: null becomes nil, and a string is quoted with its backslashes and
 * quotes escaped. An object becomes JSON that is itself written as a quoted Lua string, and JSON
 * parses back to the typed object.
 */
using System.Collections.Generic;
using Swift;
using Xunit;

namespace Tests.Platform
{
    public class HelperTests
    {
        [Fact]
        public void LuaUtilWritesValuesAsLuaCode()
        {
            Assert.Equal("nil", LuaUtil.Param2LuaCode(null));
            Assert.Equal("\"a\\\\b\\\"c\"", LuaUtil.Param2LuaCode("a\\b\"c"));
            Assert.Equal("\"{\\\"n\\\":[1,2]}\"", LuaUtil.Object2LuaCode(new Dictionary<string, int[]> { { "n", new[] { 1, 2 } } }));
            Assert.Equal(new[] { 1, 2 }, LuaUtil.Json2Object<Dictionary<string, int[]>>("{\"n\":[1,2]}")["n"]);
        }
    }
}
