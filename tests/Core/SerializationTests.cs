/*
 * Round-trips Dbase records and typed config objects through the binary and text serializers, and
 * checks that cut or overlong input fails. A recursive comparer matches dictionaries by key and
 * lists by index, and requires each leaf to keep its exact runtime type, so a short read back as
 * an int fails. AllKinds builds one record holding every scalar, array, nested record and
 * dictionary shape covered here, and JsonBinary runs it with its second argument both true and
 * false. SerializeUtil is shown reading both FastJson bytes and JSON text that starts with a UTF-8
 * BOM.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Swift;
using Swift.Lib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Config class with public fields only, the target type when SerializeUtil reads FastJson
    /// bytes or JSON text into typed objects.
    /// </summary>
    public class TestCfg
    {
        public int id;
        public string name;
        public int[] tags;
        public Float rate;
    }

    public class SerializationTests
    {
        // Same values and runtime types, walking dictionaries and lists.
        private static void AssertSame(object expected, object actual)
        {
            // Dictionaries are tested before lists; equal counts plus a lookup for each expected
            // key leave no room for extra keys in actual.
            if (expected is IDictionary e)
            {
                var a = Assert.IsAssignableFrom<IDictionary>(actual);
                Assert.Equal(e.Count, a.Count);
                foreach (DictionaryEntry kv in e)
                    AssertSame(kv.Value, a[kv.Key]);
            }
            else if (expected is IList el)
            {
                var al = Assert.IsAssignableFrom<IList>(actual);
                Assert.Equal(el.Count, al.Count);
                for (int i = 0; i < el.Count; i++)
                    AssertSame(el[i], al[i]);
            }
            else
            {
                // Null has no runtime type and is compared by value alone; anything else must
                // match its type exactly, e.g. (ushort)60000 coming back as an int fails.
                if (expected != null)
                    Assert.IsType(expected.GetType(), actual);
                Assert.Equal(expected, actual);
            }
        }

        private static Dbase AllKinds()
        {
            // inner is reused as a value, inside the int-keyed dictionary and in two arrays, so
            // the same nested record is written several times.
            var inner = new Dbase("name", "内层 \"q\"", "lv", 3, "none", null);
            // Arguments alternate key and value; values include boundary numbers such as
            // long.MinValue, ulong.MaxValue and a uint above int range, nulls inside arrays, empty
            // strings and arrays, a jagged array and an object array mixing types.
            return new Dbase(
                "nil", null, "str", "héllo", "empty", "", "b", true, "c", 'x', "sb", (sbyte)-5, "by", (byte)200,
                "i16", (short)-300, "u16", (ushort)60000, "i32", -123456, "u32", 4000000000u,
                "i64", long.MinValue, "u64", ulong.MaxValue, "f", 1.25f, "d", -2.5, "m", 3.5m, "fx", Float.New(7.75),
                "inner", inner, "dict", new Dictionary<string, object> { { "k", 1 } },
                "intDict", new Dictionary<int, object> { { -1, "neg" }, { 9, inner } },
                "bools", new[] { true, false }, "bytes", new byte[] { 0, 255 }, "chars", new[] { 'a', '字' },
                "sbytes", new sbyte[] { -1, 1 }, "shorts", new short[] { -2, 2 }, "ushorts", new ushort[] { 65535 },
                "ints", new[] { int.MinValue, 0, int.MaxValue }, "uints", new[] { uint.MaxValue }, "longs", new[] { long.MaxValue },
                "ulongs", new[] { ulong.MaxValue }, "floats", new[] { 0.5f }, "doubles", new[] { -0.25 }, "decimals", new[] { 1.5m },
                "fixeds", new[] { Float.New(-1.5) }, "strs", new[] { "a", "", null }, "dbs", new[] { inner, null, new Dbase() },
                "intDicts", new[] { new Dictionary<int, object> { { 1, 2 } } }, "nested", new[] { new[] { 1, 2 }, new int[0] },
                "mixed", new object[] { 1, "two", null, inner }, "list", new List<object> { 4, 5 }, "none", new object[0]);
        }

        [Fact]
        public void JsonBinaryRoundTripsEveryValueKind()
        {
            // Both settings of the second Serialize argument must read back the same; a fresh
            // record is built for each pass.
            foreach (bool shared in new[] { true, false })
            {
                Dbase db = AllKinds();
                byte[] bytes = JsonBinary.Serialize(db, shared);
                AssertSame(db, JsonBinary.Deserialize<Dbase>(bytes));
            }
        }

        [Fact]
        public void JsonTextRoundTripsADbase()
        {
            // Values include a long above int range, a string holding a quote, a newline and a CJK
            // character, and a record nested inside a list.
            var db = new Dbase("i", 42, "l", 1L << 40, "d", 0.5, "s", "a\"b\n字", "t", true, "n", null,
                "arr", new[] { 1, 2, 3 }, "sub", new Dbase("x", "y", "list", new List<object> { new Dbase("z", -1) }));
            string text = db.ToString();

            var back = new Dbase();
            back.ImportJson(text);
            // Comparing the exported text checks that import then export reproduces the same JSON
            // string, key order included.
            Assert.Equal(text, back.ToString());
            Assert.Equal(42, back.QueryInt("i"));
            Assert.Equal(1L << 40, back.QueryLong("l"));
            Assert.Equal(0.5, back.QueryDouble("d"));
            Assert.Equal("a\"b\n字", back.QueryString("s"));
            Assert.Equal(new[] { 1, 2, 3 }, back.QueryIntArray("arr"));
            Assert.Equal(-1, back.QueryDbase("sub").QueryDbaseList("list")[0].QueryInt("z"));
            // Whitespace-only text gives null rather than an exception.
            Assert.Null(JsonText.Deserialize("  "));
        }

        [Fact]
        public void FastJsonRoundTripsADbase()
        {
            // The string hello appears both as a key of sub and as values in two places, so one
            // string repeats across the record.
            var db = new Dbase("i", 7, "l", 1L << 40, "b", true, "s", "ab", "shared", "hello", "fx", Float.New(2.5),
                "by", (byte)9, "u16", (ushort)65535, "nil", null, "ints", new[] { 1, -2 }, "strs", new[] { "hello", "xyz" },
                "sub", new Dbase("hello", "world", "n", 3));
            byte[] bytes = FastJson.BinarySerialize(db);
            AssertSame(db, FastJson.BinaryDeserialize(bytes));
        }

        [Fact]
        public void SerializeUtilReadsFastJsonAndJsonText()
        {
            // A dictionary keyed by string id is written with FastJson and read back typed by
            // SerializeUtil.
            var cfgs = new Dictionary<string, TestCfg> { { "101", new TestCfg { id = 101, name = "sword", tags = new[] { 1, 2 }, rate = Float.New(1.5) } } };
            var fromBinary = SerializeUtil.BinaryDeserialize<Dictionary<string, TestCfg>>(FastJson.BinarySerialize(cfgs))["101"];
            Assert.Equal(101, fromBinary.id);
            Assert.Equal("sword", fromBinary.name);
            Assert.Equal(new[] { 1, 2 }, fromBinary.tags);
            Assert.Equal(Float.New(1.5), fromBinary.rate);

            // A UTF-8 BOM followed by JSON text goes into the same BinaryDeserialize call, which
            // here reads it as a Dbase.
            byte[] text = Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(
                "{\"Flag\":1,\"Amp\":1.25,\"Slots\":[1,5,10],\"Q\":\"abc\"}")).ToArray();
            Dbase consts = SerializeUtil.BinaryDeserialize<Dbase>(text);
            Assert.Equal(1, consts.QueryInt("Flag"));
            Assert.Equal(1.25f, consts.QueryFloat("Amp"));
            Assert.Equal(new[] { 1, 5, 10 }, consts.QueryArray<int>("Slots"));
            Assert.Equal("abc", consts.QueryString("Q"));

            // JSON members map onto TestCfg fields by name; rate is absent from the text and is
            // not checked.
            var typed = SerializeUtil.Deserialize<Dictionary<string, TestCfg>>("{\"a\":{\"id\":3,\"name\":\"x\",\"tags\":[4]}}")["a"];
            Assert.Equal(3, typed.id);
            Assert.Equal(new[] { 4 }, typed.tags);
        }

        [Fact]
        public void TruncatedBinaryInputFails()
        {
            byte[] jb = JsonBinary.Serialize(new Dbase("k", "value", "n", 5), true);
            // PacketReader refuses a length past the buffer; a cut buffer runs off its end.
            var ex = Assert.Throws<Exception>(() => JsonBinary.Deserialize(jb, 0, jb.Length + 1));
            Assert.Equal("允许访问的下标可能会超出buffer数组。", ex.Message);
            Assert.ThrowsAny<Exception>(() => JsonBinary.Deserialize(jb.Take(jb.Length - 3).ToArray()));

            byte[] fj = FastJson.BinarySerialize(new Dbase("k", "value", "n", 5));
            // Fewer than the 4 "FJSN" bytes is not FastJson: null, not an exception.
            Assert.Null(FastJson.BinaryDeserialize(fj.Take(3).ToArray()));
            // Once past the header, a buffer missing its last 2 bytes throws instead of giving
            // null.
            Assert.ThrowsAny<Exception>(() => FastJson.BinaryDeserialize(fj.Take(fj.Length - 2).ToArray()));
        }
    }
}
