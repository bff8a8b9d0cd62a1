/*
 * Encodes object trees of primitives, strings, Float, Dbase, string- or int-keyed dictionaries and
 * lists into a compact tagged binary form, and decodes them back. JsonBinary maps a type or value
 * to a tag number and offers the static entry points, which create a fresh writer or reader for
 * each call. JsonBinaryWriter writes a tag before each value and JsonBinaryReader switches on the
 * same tag to rebuild it. Dictionary keys can optionally go through a shared string table. The
 * writer emits a flag and a 4-byte placeholder, writes the body, then patches the placeholder with
 * the body length and appends the table. The reader reads the flag and offset, jumps ahead to load
 * the table, returns to decode the body, and finally seeks past the table.
 */
using System;
using System.Collections.Generic;

namespace Swift.Lib
{
	/// <summary>
	/// json的二进制形式数据；
	/// 格式为： [字段数]（[字段名][字段值]铱。。。）
	/// </summary>
	public class JsonBinary
	{
		/// <summary>
		/// One more than the largest allowed element count: dictionaries and lists of 2048 or more
		/// entries are rejected both when writing and when reading, so 2047 is the most either side
		/// accepts.
		/// </summary>
		public const int MAX_COUNT = 2048;
		/// <summary>
		/// Tag numbers written before each value and once before each array's run of elements.
		/// Reader and writer switch on these same constants, so renumbering one makes previously
		/// encoded data decode as a different type.
		/// </summary>
		public const int TYPE_NULL = 0;
		public const int TYPE_STRING = 1;
		public const int TYPE_BOOLEAN = 2;
		public const int TYPE_CHAR = 3;
		public const int TYPE_SBYTE = 4;
		public const int TYPE_BYTE = 5;
		public const int TYPE_INT16 = 6;
		public const int TYPE_UINT16 = 7;
		public const int TYPE_INT32 = 8;
		public const int TYPE_UINT32 = 9;
		public const int TYPE_INT64 = 10;
		public const int TYPE_UINT64 = 11;
		public const int TYPE_FLOAT = 12;
		public const int TYPE_DOUBLE = 13;
		public const int TYPE_DBASE = 14;
		public const int TYPE_DBASE1 = TYPE_DBASE + 1;
		public const int TYPE_INT_DICT = TYPE_DBASE1 + 1;
		public const int TYPE_ARRAY = TYPE_INT_DICT + 1;
		public const int TYPE_COMMON = TYPE_ARRAY + 1;
		public const int TYPE_FIXED_FLOAT = TYPE_COMMON + 1;
		public const int TYPE_DECINAL = TYPE_FIXED_FLOAT + 1;		
        
		/// <summary>
		/// Indexed by System.TypeCode; holds -1 for codes with no direct tag, such as Object,
		/// DateTime or DBNull, which then fall through to the structural checks in GetTypeDesc.
		/// </summary>
		public static int[] Code2Type;

		/// <summary>
		/// Fills the table before any GetTypeDesc call can index it.
		/// </summary>
		static JsonBinary()
		{
			Code2Type = new int[128];
			InitCode2Type();
		}

		private static void InitCode2Type()
		{
			for (int i = 0; i < Code2Type.Length; i++)
			{
				Code2Type[i] = -1;
			}
			Code2Type[(int)TypeCode.String] = TYPE_STRING;
			Code2Type[(int)TypeCode.Boolean] = TYPE_BOOLEAN;
			Code2Type[(int)TypeCode.Char] = TYPE_CHAR;
			Code2Type[(int)TypeCode.SByte] = TYPE_SBYTE;
			Code2Type[(int)TypeCode.Byte] = TYPE_BYTE;
			Code2Type[(int)TypeCode.Int16] = TYPE_INT16;
			Code2Type[(int)TypeCode.UInt16] = TYPE_UINT16;
			Code2Type[(int)TypeCode.Int32] = TYPE_INT32;
			Code2Type[(int)TypeCode.UInt32] = TYPE_UINT32;
			Code2Type[(int)TypeCode.Int64] = TYPE_INT64;
			Code2Type[(int)TypeCode.UInt64] = TYPE_UINT64;
			Code2Type[(int)TypeCode.Single] = TYPE_FLOAT;
			Code2Type[(int)TypeCode.Double] = TYPE_DOUBLE;
			Code2Type[(int)TypeCode.Decimal] = TYPE_DECINAL;
		}

		/// <summary>
		/// Tag for a static type, used for array element types. Primitive type codes are resolved
		/// first. Dbase is tested before IList and the dictionaries so it keeps TYPE_DBASE even if
		/// it also matches a later test. Anything else gives TYPE_COMMON, under which each element
		/// is later written with its own tag.
		/// </summary>
		public static int GetTypeDesc(Type t)
		{
			int tCode = (int)System.Type.GetTypeCode(t);
			int type = Code2Type[tCode];
			if (type != -1)
				return type;
			if (typeof(Dbase).IsAssignableFrom(t))
				return TYPE_DBASE;
			if (typeof(System.Collections.IList).IsAssignableFrom(t))
				return TYPE_ARRAY;
			if (typeof(Dictionary<string, object>).IsAssignableFrom(t))
				return TYPE_DBASE1;
			if (typeof(Dictionary<int, object>).IsAssignableFrom(t))
				return TYPE_INT_DICT;
			return TYPE_COMMON;
		}

		/// <summary>
		/// Tag for a runtime value; null gives TYPE_NULL, and unlike the Type overload this one
		/// also recognises Float. Example: a boxed 5 gives TYPE_INT32, a List&lt;int&gt; gives
		/// TYPE_ARRAY, and a DateTime gives TYPE_COMMON, which WriteValue rejects.
		/// </summary>
		public static int GetTypeDesc(object v)
		{
			if (v == null) return TYPE_NULL;
			int sysTypeCode = Code2Type[(int)System.Type.GetTypeCode(v.GetType())];
			if (sysTypeCode >= 0)
				return sysTypeCode;
			// 特殊类型检测，理论上讲，这个类型的判定可以一直进行检测
			if (v is Float)
				return TYPE_FIXED_FLOAT;
			if (v is Dbase)
				return TYPE_DBASE;
			if (v is System.Collections.IList)
				return TYPE_ARRAY;
			if (v is Dictionary<string, object>)
				return TYPE_DBASE1;
			if (v is Dictionary<int, object>)
				return TYPE_INT_DICT;
			return TYPE_COMMON;
		}

		// 必须是解码data得到的对象树
		public static object Deserialize(byte[] bs)
		{
			return Deserialize(bs, 0, bs.Length);
		}

		public static object Deserialize(byte[] bs, int offset, int count)
		{
			return Deserialize(new PacketReader(bs, offset, count));
		}

		public static object Deserialize(PacketReader reader)
		{
			JsonBinaryReader jsonReader = new JsonBinaryReader(reader);
			return jsonReader.Decode();
		}

		public static T Deserialize<T>(byte[] bs)
		{
			return Deserialize<T>(bs,0,bs.Length);
		}

		public static T Deserialize<T>(byte[] bs, int offset, int count)
		{
			return Deserialize<T>(new PacketReader(bs, offset, count));
		}

		/// <summary>
		/// A null result gives default(T); anything else is unboxed or cast directly, so T must
		/// match the decoded type exactly. For example, an encoded int cannot be read as
		/// Deserialize&lt;long&gt;, and string-keyed dictionaries always come back as Dbase.
		/// </summary>
		public static T Deserialize<T>(PacketReader reader)
		{
			object val = Deserialize(reader);
			if (val == null) return default(T);
			return (T)val;
		}

		/// <summary>
		/// Encodes into PacketWriter.CurWriter and returns that writer's ToArray() bytes;
		/// sharestring turns on the shared key table.
		/// </summary>
		public static byte[] Serialize(object v, bool sharestring)
		{
			PacketWriter writer = PacketWriter.CurWriter;
			Serialize(writer, v, sharestring);
			return writer.ToArray();
		}

		/// <summary>
		/// Appends the encoding at the writer's current position, so it can follow other data
		/// already written to the same writer.
		/// </summary>
		public static void Serialize(PacketWriter writer, object v, bool sharestring)
		{
			JsonBinaryWriter jsonWrite = new JsonBinaryWriter(writer);
			jsonWrite.Encode(v, sharestring);
		}
	}

	/// <summary>
	/// Decodes one value written by JsonBinaryWriter.Encode; the shared-table fields below belong
	/// to a single Decode call.
	/// </summary>
	public class JsonBinaryReader
	{
		/// <summary>
		/// 读取字符串共享控制
		/// </summary>
		private PacketReader reader;
		/// <summary>
		/// Shared key table in index order, loaded before the body is read.
		/// </summary>
		private List<string> shareStringList;
		private bool useShareString;
		/// <summary>
		/// Reader position just past the shared table, where Decode leaves the reader.
		/// </summary>
		private int shareStringEndSeek;

		public JsonBinaryReader(PacketReader reader)
		{
			this.reader = reader;
		}

		public object Decode()
		{
			this.InitShareStringEnv();	// 初始化共享字符串环境
			object value = this.ReadValue();
			// With a shared table the body ends where the table begins, so without this seek the
			// reader would stop before the table, and the next read from the same PacketReader
			// would land inside it.
			if (this.useShareString)
				this.reader.Seek = this.shareStringEndSeek;
			return value;
		}

		/// <summary>
		/// Layout: entry count, then that many pairs of a var-length int key and a tagged value. A
		/// count of 0 is followed by a bool, where false means null and true means an empty
		/// dictionary. A duplicate key makes Dictionary.Add throw.
		/// </summary>
		private Dictionary<int, object> ReadIntDictionary()
		{
			uint len = this.reader.ReadVarLenUint32();
			// 空值检测
			if (len == 0)
			{
				if (!reader.ReadBool()) return null;
				return new Dictionary<int, object>();
			}
			if (len >= JsonBinary.MAX_COUNT)
				throw new Exception("The length of dictionary is overflow");
			Dictionary<int, object> dict = new Dictionary<int, object>((int)len);
			for (int i = 0; i < len; i++)
			{
				int key = reader.ReadVarLenInt32();
				object v = ReadValue();
				dict.Add(key, v);
			}
			return dict;
		}

		/// <summary>
		/// Same layout as ReadIntDictionary, but keys come through ReadShareString, so each key is
		/// either an inline string or an index into the shared table.
		/// </summary>
		private Dbase ReadDbase()
		{
			uint len = this.reader.ReadVarLenUint32();
			// 空值检测
			if (len == 0)
			{
				if (!reader.ReadBool()) return null;
				return new Dbase();
			}
			if (len >= JsonBinary.MAX_COUNT)
				throw new Exception("The length of dictionary is overflow");
			Dbase dbase = new Dbase(len);
			for (int i = 0; i < len; i++)
			{
				string key = this.ReadShareString();
				object v = ReadValue();
				dbase.Add(key, v);
			}
			return dbase;
		}

		/// <summary>
		/// Layout: count, the null/empty bool when the count is 0, then one element tag and count
		/// elements without per-element tags. Primitive elements use fixed-width reads here, unlike
		/// the var-length forms in ReadValue, and must match WriteArray case by case. An empty list
		/// of any element type comes back as object[0].
		/// </summary>
		private Array ReadArray()
		{
			uint len = this.reader.ReadVarLenUint32();
			if (len == 0)
			{
				if (!reader.ReadBool()) return null;
				return new object[0];
			}
			if (len >= JsonBinary.MAX_COUNT)
				throw new Exception("The length of array is overflow");
			// Single element tag shared by the whole run.
			int type = reader.ReadInt8();
			switch (type)
			{
				case JsonBinary.TYPE_BOOLEAN:
					{
						bool[] arr = new bool[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = reader.ReadBool();
						}
						return arr;
					}
				case JsonBinary.TYPE_BYTE:
					{
						byte[] arr = new byte[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = (byte)reader.ReadUint8();
						}
						return arr;
					}
				case JsonBinary.TYPE_CHAR:
					{
						char[] arr = new char[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = (char)reader.ReadUint16();
						}
						return arr;
					}
				case JsonBinary.TYPE_UINT16:
					{
						ushort[] arr = new ushort[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = (ushort)reader.ReadUint16();
						}
						return arr;
					}
				case JsonBinary.TYPE_UINT32:
					{
						uint[] arr = new uint[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = (uint)reader.ReadUint32();
						}
						return arr;
					}
				case JsonBinary.TYPE_UINT64:
					{
						ulong[] arr = new ulong[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = (ulong)reader.ReadUint64();
						}
						return arr;
					}
				case JsonBinary.TYPE_SBYTE:
					{
						sbyte[] arr = new sbyte[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = (sbyte)reader.ReadInt8();
						}
						return arr;
					}
				case JsonBinary.TYPE_INT16:
					{
						short[] arr = new short[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = (short)reader.ReadInt16();
						}
						return arr;
					}
				case JsonBinary.TYPE_INT32:
					{
						int[] arr = new int[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = (int)reader.ReadInt32();
						}
						return arr;
					}
				case JsonBinary.TYPE_INT64:
					{
						long[] arr = new long[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = (long)reader.ReadInt64();
						}
						return arr;
					}
				case JsonBinary.TYPE_FLOAT:
					{
						float[] arr = new float[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = reader.ReadFloat();
						}
						return arr;
					}
				case JsonBinary.TYPE_FIXED_FLOAT:
					{
						Float[] arr = new Float[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = reader.ReadFixedFloat();
						}
						return arr;
					}
				case JsonBinary.TYPE_DOUBLE:
					{
						double[] arr = new double[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = reader.ReadDouble();
						}
						return arr;
					}
				case JsonBinary.TYPE_DECINAL:
					{
						decimal[] arr = new decimal[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = reader.ReadDecimal();
						}
						return arr;
					}
				case JsonBinary.TYPE_STRING:
					{
						string[] arr = new string[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = this.reader.ReadString2();
						}
						return arr;
					}
				// Both dictionary tags rebuild Dbase objects, so a list of Dictionary<string,
				// object> comes back as Dbase[].
				case JsonBinary.TYPE_DBASE:
				case JsonBinary.TYPE_DBASE1:
					{
						Dbase[] arr = new Dbase[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = ReadDbase();
						}
						return arr;
					}
				case JsonBinary.TYPE_INT_DICT:
					{
						Dictionary<int, object>[] arr = new Dictionary<int, object>[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = ReadIntDictionary();
						}
						return arr;
					}
				// Inner arrays carry no tag of their own; each starts directly with its count.
				case JsonBinary.TYPE_ARRAY:
					{
						object[] arr = new object[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = this.ReadArray();
						}
						return arr;
					}
				// Here every element carries its own tag, so mixed contents such as object[] { 1,
				// "a" } come back as object[].
				case JsonBinary.TYPE_COMMON:
					{
						object[] arr = new object[len];
						for (int i = 0; i < len; ++i)
						{
							arr[i] = this.ReadValue();
						}
						return arr;
					}
				default:
					throw new Exception(String.Format("Failed to parse type:{0}",type));
			}
		}

		/// <summary>
		/// Reads one tag and dispatches on it. Integers wider than a byte use var-length encodings,
		/// with 16-bit values reusing the 32-bit forms and narrowed back by the cast. Strings here
		/// are read inline with ReadVarLenString; the shared table only serves dictionary keys.
		/// </summary>
		private object ReadValue()
		{
			int descType = reader.ReadInt8();
			switch (descType)
			{
				case JsonBinary.TYPE_NULL:
					return null;
				case JsonBinary.TYPE_BOOLEAN:
					return reader.ReadBool();

				case JsonBinary.TYPE_BYTE:
					return (byte)reader.ReadUint8();

				case JsonBinary.TYPE_CHAR:
					return (char)reader.ReadUint16();

				case JsonBinary.TYPE_UINT16:
					return (ushort)reader.ReadVarLenUint32();

				case JsonBinary.TYPE_UINT32:
					return (uint)reader.ReadVarLenUint32();

				case JsonBinary.TYPE_UINT64:
					return (ulong)reader.ReadVarLenUint64();

				case JsonBinary.TYPE_SBYTE:
					return (sbyte)reader.ReadInt8();

				case JsonBinary.TYPE_INT16:
					return (short)reader.ReadVarLenInt32();

				case JsonBinary.TYPE_INT32:
					return (int)reader.ReadVarLenInt32();

				case JsonBinary.TYPE_INT64:
					return (long)reader.ReadVarLenInt64();

				case JsonBinary.TYPE_FLOAT:
					return (float)reader.ReadFloat();
				case JsonBinary.TYPE_FIXED_FLOAT:
					return reader.ReadFixedFloat();

				case JsonBinary.TYPE_DOUBLE:
					return (double)reader.ReadDouble();

				case JsonBinary.TYPE_DECINAL:
					return reader.ReadDecimal();

				case JsonBinary.TYPE_STRING:
					return reader.ReadVarLenString();

				case JsonBinary.TYPE_DBASE:
				case JsonBinary.TYPE_DBASE1:
					return ReadDbase();
				case JsonBinary.TYPE_INT_DICT:
					return ReadIntDictionary();
				case JsonBinary.TYPE_ARRAY:
					return ReadArray();
				default:
					throw new Exception(String.Format("Failed to parse type:{0}",descType));
			}
		}

		/// <summary>
		/// 初始化共享字符串环境
		/// </summary>
		private void InitShareStringEnv()
		{
			// With sharing, the layout is flag, 4-byte offset, body, then table (count and
			// strings). The offset counts from just after itself to the table start. For example,
			// a 20-byte body gives offset 20, and the reader, standing after the offset, adds 20
			// to reach the table.
			useShareString = this.reader.ReadBool();
			if (this.useShareString)
			{
				this.shareStringList = new List<String>();
				int seek2ndstart = (int)this.reader.ReadUint32();
				// A stored value above int.MaxValue turns negative through the cast and is
				// rejected here; the count check below works the same way.
				if (seek2ndstart < 0)
					throw new Exception("The offset of share string table is overflow");
				int fseek = this.reader.Seek;
				this.reader.Seek += seek2ndstart;
				int count = (int)this.reader.ReadVarLenUint32();
				if (count < 0)
					throw new Exception("The length of share string table is overflow");
				for (int i = 0; i < count; i++)
				{
					this.shareStringList.Add(this.reader.ReadString());
				}
				this.shareStringEndSeek = this.reader.Seek;
				// Returns to the body start so ReadValue begins at the first tag.
				this.reader.Seek = fseek;
			}
		}

		/// <summary>
		/// 读取共享字符串
		/// </summary>
		/// <returns></returns>
		private String ReadShareString()
		{
			// Without sharing, keys are inline strings read with ReadString, matching the writer's
			// WriteString.
			if (useShareString)
			{
				int idx = (int)this.reader.ReadVarLenUint32();
				// Indexes must fall in [0, table count).
				if (idx < 0 || idx >= this.shareStringList.Count)
					throw new Exception(String.Format("Invalid share string index:{0}", idx));
				return this.shareStringList[idx];
			}
			else
			{
				return this.reader.ReadString();
			}
		}
	}

	/// <summary>
	/// Encodes one value tree; the shared-key fields below belong to a single Encode call.
	/// </summary>
	public class JsonBinaryWriter
	{
		/// <summary>
		/// 字符串共享控制
		/// </summary>
		private PacketWriter writer;
		/// <summary>
		/// Maps each key already seen to its table index so repeated keys reuse it.
		/// </summary>
		private Dictionary<string, int> shareStringDic;
		/// <summary>
		/// Keys in index order, appended after the body by UninitShareStringEnv.
		/// </summary>
		private List<String> shareStringList;
		/// <summary>
		/// Last index handed out; starting at -1 makes the first key get 0.
		/// </summary>
		private int curShareStringIndex;
		private bool useShareString;
		/// <summary>
		/// Writer position just after the 4-byte placeholder, which is the start of the body.
		/// </summary>
		private int shareStringOffsetSeek;

		public JsonBinaryWriter(PacketWriter writer)
		{
			this.writer = writer;
		}

		/// <summary>
		/// The header must precede the body, and the table can only be written once every key has
		/// been seen, hence this order.
		/// </summary>
		public void Encode(object value, bool stringshared)
		{
			this.InitShareStringEnv(stringshared);
			this.WriteValue(value);
			this.UninitShareStringEnv();
		}

		/// <summary>
		/// Null writes count 0 then false; empty writes 0 then true; otherwise the count is
		/// followed by key/value pairs, mirroring ReadIntDictionary.
		/// </summary>
		private void WriteIntDictionary(Dictionary<int, object> db)
		{
			if (db == null)
			{
				this.writer.WriteVarLenUint32(0);
				this.writer.WriteBool(false);
				return;
			}
			int len = db.Count;
			if (len >= JsonBinary.MAX_COUNT)
				throw new Exception("The length of dictionary is overflow");
			this.writer.WriteVarLenUint32((uint)len);
			if (len == 0)
			{
				this.writer.WriteBool(true);
				return;
			}
			foreach (KeyValuePair<int, object> kvp in db)
			{
				this.writer.WriteVarLenInt32(kvp.Key);
				this.WriteValue(kvp.Value);
			}
		}

		/// <summary>
		/// Same encoding as the Dbase overload; which overload runs depends on the static type at
		/// the call site.
		/// </summary>
		private void WriteDbase(Dictionary<string, object> db)
		{
			if (db == null)
			{
				this.writer.WriteVarLenUint32(0);
				this.writer.WriteBool(false);
				return;
			}
			int len = db.Count;
			if (len >= JsonBinary.MAX_COUNT)
				throw new Exception("The length of dbase is overflow");
			this.writer.WriteVarLenUint32((uint)len);
			if (len == 0)
			{
				this.writer.WriteBool(true);
				return;
			}
			foreach (KeyValuePair<string, object> kvp in db)
			{
				this.WriteShareString(kvp.Key);
				this.WriteValue(kvp.Value);
			}
		}

		private void WriteDbase(Dbase db)
		{
			if (db == null)
			{
				this.writer.WriteVarLenUint32(0);
				this.writer.WriteBool(false);
				return;
			}
			int len = db.Count;
			if (len >= JsonBinary.MAX_COUNT)
				throw new Exception("The length of dbase is overflow");
			this.writer.WriteVarLenUint32((uint)len);
			if (len == 0)
			{
				this.writer.WriteBool(true);
				return;
			}
			foreach (KeyValuePair<string, object> kvp in db)
			{
				this.WriteShareString(kvp.Key);
				this.WriteValue(kvp.Value);
			}
		}

		/// <summary>
		/// Writes count, one element tag, then untagged elements. The tag comes from the array's
		/// element type when there is one, otherwise from the first element's runtime type. So
		/// every element of a non-array IList must share that type and the first must not be null.
		/// For example, a List&lt;object&gt; holding 1 and "a" gets TYPE_INT32, and the cast of "a"
		/// fails.
		/// </summary>
		private void WriteArray(System.Collections.IList arr)
		{
			if (arr == null)
			{
				this.writer.WriteVarLenUint32(0);
				this.writer.WriteBool(false);
				return;
			}
			int len = arr.Count;
			if (len >= JsonBinary.MAX_COUNT)
				throw new Exception("The length of list is overflow");
			this.writer.WriteVarLenUint32((uint)len);
			if (len == 0)
			{
				this.writer.WriteBool(true);
				return;
			}
			int elementType;
			Type t = arr.GetType();
			// 数组形式用元数据类型
			if (t.HasElementType)
			{
				Type elementT = t.GetElementType();
				elementType = JsonBinary.GetTypeDesc(elementT);
				if (elementType == -1)
					throw new Exception(String.Format("类型为 {0} 的数组无法序列化", elementT));
			}
			// IList形式用第一个元素的类型
			else if (arr.Count > 0)
			{
				Type elementT = arr[0].GetType();
				elementType = JsonBinary.GetTypeDesc(elementT);
				if (elementType == -1)
					throw new Exception(String.Format("类型为 {0} 的IList无法序列化", elementT));
			}
			else
				elementType = JsonBinary.TYPE_COMMON;
			// Written once; the reader uses it to pick the typed array it builds.
			this.writer.WriteInt8(elementType);
			switch (elementType)
			{
				case JsonBinary.TYPE_BOOLEAN:
					foreach (var v in arr)
					{
						this.writer.WriteBool((bool)v);
					}
					break;
				case JsonBinary.TYPE_BYTE:
					foreach (var v in arr)
					{
						this.writer.WriteUint8((byte)v);
					}
					break;

				// Chars are stored as 16-bit code units.
				case JsonBinary.TYPE_CHAR:
					foreach (var v in arr)
					{
						this.writer.WriteUint16((char)v);
					}
					break;

				case JsonBinary.TYPE_UINT16:
					foreach (var v in arr)
					{
						this.writer.WriteUint16((ushort)v);
					}
					break;

				case JsonBinary.TYPE_UINT32:
					foreach (var v in arr)
					{
						this.writer.WriteUint32((uint)v);
					}
					break;

				case JsonBinary.TYPE_UINT64:
					foreach (var v in arr)
					{
						this.writer.WriteUint64((ulong)v);
					}
					break;

				case JsonBinary.TYPE_SBYTE:
					foreach (var v in arr)
					{
						this.writer.WriteInt8((sbyte)v);
					}
					break;

				case JsonBinary.TYPE_INT16:
					foreach (var v in arr)
					{
						this.writer.WriteInt16((short)v);
					}
					break;

				case JsonBinary.TYPE_INT32:
					foreach (var v in arr)
					{
						this.writer.WriteInt32((int)v);
					}
					break;

				case JsonBinary.TYPE_INT64:
					foreach (var v in arr)
					{
						this.writer.WriteInt64((long)v);
					}
					break;

				case JsonBinary.TYPE_FLOAT:
					foreach (var v in arr)
					{
						this.writer.WriteFloat((float)v);
					}
					break;
				case JsonBinary.TYPE_FIXED_FLOAT:
					foreach (var v in arr)
					{
						this.writer.WriteFixedFloat((Float)v);
					}
					break;

				case JsonBinary.TYPE_DOUBLE:
					foreach (var v in arr)
					{
						this.writer.WriteDouble((double)v);
					}
					break;

				case JsonBinary.TYPE_DECINAL:
					foreach (var v in arr)
					{
						this.writer.WriteDecimal((Decimal)v);
					}
					break;

				case JsonBinary.TYPE_STRING:
					foreach (var v in arr)
					{
						this.writer.WriteString2((string)v);
					}
					break;

				case JsonBinary.TYPE_DBASE:
					foreach (var v in arr)
					{
						this.WriteDbase((Dbase)v);
					}
					break;
				case JsonBinary.TYPE_DBASE1:
					foreach (var v in arr)
					{
						this.WriteDbase((Dictionary<string, object>)v);
					}
					break;
				case JsonBinary.TYPE_INT_DICT:
					foreach (var v in arr)
					{
						this.WriteIntDictionary((Dictionary<int, object>)v);
					}
					break;
				case JsonBinary.TYPE_ARRAY:
					foreach (var v in arr)
					{
						this.WriteArray((System.Collections.IList)v);
					}
					break;
				// Covers TYPE_COMMON, such as object[]: each element goes through WriteValue with
				// its own tag, so untaggable elements still throw there.
				default:
					foreach (var v in arr)
					{
						this.WriteValue(v);
					}
					break;
			}
		}

		/// <summary>
		/// Writes the tag then the payload. Wider integers use var-length encodings, and strings go
		/// inline via WriteVarLenString rather than the shared table. A value tagged TYPE_COMMON
		/// reaches the default case and throws.
		/// </summary>
		private void WriteValue(object value)
		{
			int descType = JsonBinary.GetTypeDesc(value);
			if (descType == -1 && value != null)
			{
				throw new Exception(String.Format("无法序列化类型:{0}",value.GetType()));
			}
			this.writer.WriteInt8(descType);
			switch (descType)
			{
				// Null is the tag alone with no payload.
				case JsonBinary.TYPE_NULL:
					return;

				case JsonBinary.TYPE_BOOLEAN:
					this.writer.WriteBool((bool)value);
					break;

				case JsonBinary.TYPE_BYTE:
					this.writer.WriteUint8((byte)value);
					break;

				case JsonBinary.TYPE_CHAR:
					this.writer.WriteUint16((char)value);
					break;

				case JsonBinary.TYPE_UINT16:
					this.writer.WriteVarLenUint32((ushort)value);
					break;

				case JsonBinary.TYPE_UINT32:
					this.writer.WriteVarLenUint32((uint)value);
					break;

				case JsonBinary.TYPE_UINT64:
					this.writer.WriteVarLenUint64((ulong)value);
					break;

				case JsonBinary.TYPE_SBYTE:
					this.writer.WriteInt8((sbyte)value);
					break;

				case JsonBinary.TYPE_INT16:
					this.writer.WriteVarLenInt32((short)value);
					break;

				case JsonBinary.TYPE_INT32:
					this.writer.WriteVarLenInt32((int)value);
					break;

				case JsonBinary.TYPE_INT64:
					this.writer.WriteVarLenInt64((long)value);
					break;

				case JsonBinary.TYPE_FLOAT:
					this.writer.WriteFloat((float)value);
					break;
				case JsonBinary.TYPE_FIXED_FLOAT:
					this.writer.WriteFixedFloat((Float)value);
					break;
				case JsonBinary.TYPE_DOUBLE:
					this.writer.WriteDouble((double)value);
					break;

				case JsonBinary.TYPE_DECINAL:
					this.writer.WriteDecimal((decimal)value);
					break;

				case JsonBinary.TYPE_STRING:
					this.writer.WriteVarLenString((String)value);
					break;
				case JsonBinary.TYPE_DBASE:
					this.WriteDbase((Dbase)value);
					break;
				case JsonBinary.TYPE_DBASE1:
					this.WriteDbase((Dictionary<string, object>)value);
					break;
				case JsonBinary.TYPE_INT_DICT:
					this.WriteIntDictionary((Dictionary<int, object>)value);
					break;
				case JsonBinary.TYPE_ARRAY:
					this.WriteArray((System.Collections.IList)value);
					break;
				default:
					throw new Exception(String.Format("无法序列化类型:{0}",value.GetType()));
			}
		}

		/// <summary>
		/// 初始化共享字符串环境
		/// </summary>
		/// <param name="isEnable"></param>
		private void InitShareStringEnv(bool isEnable)
		{
			// Header is a single false flag when sharing is off; otherwise it is true followed by
			// a 4-byte zero placeholder that UninitShareStringEnv later patches with the body
			// length.
			this.useShareString = isEnable;
			if (!this.useShareString)
			{
				this.writer.WriteBool(this.useShareString);
				return;
			}
			this.shareStringDic = new Dictionary<string, Int32>();
			this.shareStringList = new List<String>();
			this.curShareStringIndex = -1;
			this.useShareString = isEnable;
			this.writer.WriteBool(this.useShareString);
			if (this.useShareString)
			{
				this.writer.WriteInt32(0);
				this.shareStringOffsetSeek = this.writer.Seek;
			}
		}

		/// <summary>
		/// 写字符串，如果字符串支持共享，那么会优先使用共享
		/// </summary>
		/// <param name="str"></param>
		private void WriteShareString(String str)
		{
			if (this.useShareString)
			{
                // Example: keys "hp", "mp", "hp" are written as indexes 0, 1, 0, and the table
                // holds "hp", "mp".
                if(!this.shareStringDic.TryGetValue(str, out int index))
				{
					index = ++this.curShareStringIndex;
					this.shareStringList.Add(str);
					this.shareStringDic.Add(str, index);
				}
				this.writer.WriteVarLenUint32((uint)index);
			}
			else
			{
				this.writer.WriteString(str);
			}
		}

		/// <summary>
		/// Seeks back to the placeholder 4 bytes before the body start, writes the body length
		/// there, then returns to the end. Only then are the count and strings appended, so the
		/// table directly follows the body as the reader expects.
		/// </summary>
		private void UninitShareStringEnv()
		{
			if (!this.useShareString)
				return;
			int len2ndSeek = this.writer.Seek;
			int lengthPart2 = len2ndSeek - this.shareStringOffsetSeek;
			this.writer.Seek = this.shareStringOffsetSeek - 4;
			this.writer.WriteUint32((uint)lengthPart2);
			this.writer.Seek = len2ndSeek;
			this.writer.WriteVarLenUint32((uint)this.shareStringList.Count);
			foreach (String item in this.shareStringList)
			{
				this.writer.WriteString(item);
			}
		}
	}
}
