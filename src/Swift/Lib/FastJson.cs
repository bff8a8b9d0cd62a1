/*
 * Turns object graphs into the tagged binary format and back, using reflection to walk
 * dictionaries, arrays, lists and public instance fields. On the serialize side, SerializeObject
 * dispatches to type-specific writers that recurse back into it, and the writer's bytes go to the
 * caller or to a file. On the deserialize side, the magic header is checked first, then
 * DeserializeObject reads each tag and chooses a reader or a target type. Two static fields carry
 * per-call settings into the recursion: enableValueCheck, set by BinarySerialize and read by
 * IsDefaultValue, and defaultType, set by each BinaryDeserialize entry point and used when a
 * dictionary's target is object. Because both are static, each call overwrites them for every
 * caller.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


namespace Swift.Lib {
public class FastJson {
    /// <summary>
    /// Concrete dictionary type created when the target type is object; each BinaryDeserialize
    /// entry point sets it before reading.
    /// </summary>
    private static Type defaultType;
    private static Type objectType = typeof(System.Object);
    private static Type IDictType = typeof(IDictionary);
    /// <summary>
    /// Magic number that BinaryJsonWriter.GetBytes writes first and IsFastJson checks.
    /// </summary>
    public static byte []FourCC = Encoding.ASCII.GetBytes("FJSN");

    /// <summary>
    /// When true, entries and fields holding default values are left out of the output;
    /// BinarySerialize sets it for the whole call.
    /// </summary>
    private static bool enableValueCheck;
    /// <summary>
    /// The default capacity 0x1&lt;&lt;20 is 1 MiB, the writer's starting buffer size. Throws for a
    /// null root and replaces any existing file.
    /// </summary>
    public static void BinarySerialize(string filename, object jsonOb, bool enableValueCheck = true, int capacity = 0x1<<(10 + 10)) {
        byte[] bytes = BinarySerialize(jsonOb, enableValueCheck, capacity);
        if (bytes == null) {
            throw (new Exception(string.Format("[FastJson] Failed to Serialize db to file, empty dbase! file={0}", filename)));
        }
        if (File.Exists(filename)) {
            File.Delete(filename);
        }
        File.WriteAllBytes(filename, bytes);
    }

    /// <summary>
    /// Returns null for a null root rather than writing a Null tag; any other object, even an empty
    /// collection, yields at least the magic number and the two-byte pool count.
    /// </summary>
    public static byte[] BinarySerialize(object jsonOb, bool enableValueCheck = true, int capacity = 0x1<<(10 + 10)) {
        if (null == jsonOb) {
            return null;
        }
        FastJson.enableValueCheck = enableValueCheck;
        BinaryJsonWriter JSONWriter = new BinaryJsonWriter(capacity);
        SerializeObject(jsonOb, JSONWriter);
        return JSONWriter.GetBytes();
    }

    public static T BinaryDeserialize<T>(string filename) {
        byte[] bytes = File.ReadAllBytes(filename);
        if(null == bytes) {
            return default(T);
        }
        return BinaryDeserialize<T>(bytes);
    }

    /// <summary>
    /// Returns default(T) when the magic number is missing; otherwise the cast to T throws
    /// InvalidCastException if the root value is not a T.
    /// </summary>
    public static T BinaryDeserialize<T>(byte[] rawBytes) {
        // 为了处理各种情况, 这里写死: 反序列化生成类型为Dictionary<string,object>
        defaultType = typeof(Dictionary<string, object>);
        if (! IsFastJson(rawBytes)) {
            return default(T);
        }
        IJsonReader JSONReader = new BinaryJsonReader(rawBytes);
        return (T)DeserializeObject(JSONReader, typeof(T));
    }

    public static Dbase BinaryDeserialize(string filename) {
        byte[] bytes = File.ReadAllBytes(filename);
        if(null == bytes) {
            return null;
        }
        return BinaryDeserialize(bytes);
    }

    public static Dbase BinaryDeserialize(byte[] rawBytes) {
        // 为了处理通用情况, 这里写死: 反序列化生成类型为Dbase, Dbase为自定义的类型
        defaultType = typeof(Dbase); 
        object dbase;
        if (! IsFastJson(rawBytes)) {
            return null;
        }
        {   //反序列化二进制字节流
            IJsonReader JSONReader = new BinaryJsonReader(rawBytes);
            dbase = DeserializeObject(JSONReader, defaultType);
        }
        return dbase as Dbase;
    }

    //===================================Serialize================================
    private static void SerializeObject(object jsonOb, IJsonWriter JSONWriter) {
        // 处理Json对象结构
        if (null == jsonOb) {
            // Order matters: enums are caught before the type switch because their type code is
            // that of the underlying integer; dictionaries before the IEnumerable branch because
            // they are enumerable too; and Float before the switch so it is written as a Single.
            JSONWriter.WriteNull(jsonOb);
        } else if (jsonOb is Enum) {
            // The unboxing cast needs an enum whose underlying type is int; the enum is then
            // written as a tagged four-byte int.
            JSONWriter.WriteEnum((int)jsonOb);
        } else if (jsonOb is IDictionary) {
            SerializeDictionary(jsonOb as IDictionary, JSONWriter);
        } else if (jsonOb is Float) {
            JSONWriter.WriteSingle(((Float)jsonOb).flt_value);
        } else {
            Type type = jsonOb.GetType();
            switch (Type.GetTypeCode(type))    //根据类型名称, 执行不同的处理代码
            {
                case TypeCode.Boolean:  //3
                    JSONWriter.WriteBoolean((Boolean)jsonOb);
                    break;
                case TypeCode.Byte: //6
                    JSONWriter.WriteByte((Byte)jsonOb);
                    break;
                // Empty arises only for a null type, which the null test above already excludes;
                // DBNull values become Null tags.
                case TypeCode.Empty:    //0 
                case TypeCode.DBNull: //2
                    JSONWriter.WriteNull(jsonOb);
                    break;
                case TypeCode.Double:  //14
                    JSONWriter.WriteDouble((Double)jsonOb);
                    break;
                case TypeCode.Int16:    //7
                    JSONWriter.WriteInt16((Int16)jsonOb);
                    break;
                case TypeCode.Int32:    //9
                    JSONWriter.WriteInt32((Int32)jsonOb);
                    break;
                case TypeCode.Int64:    //11
                    JSONWriter.WriteInt64((Int64)jsonOb);
                    break;
                case TypeCode.SByte:    //5
                    JSONWriter.WriteSByte((SByte)jsonOb);
                    break;
                case TypeCode.Single:   //13
                    JSONWriter.WriteSingle((Single)jsonOb);
                    break;
                case TypeCode.String:   // 18
                    // 如果字符串长度>2, 则使用共享字符串
                    if ((jsonOb as String).Length > 2) {
                        JSONWriter.WriteSharedString((String)jsonOb);
                    } else {
                        // Strings of up to two characters go inline: "ab" costs a 1-byte tag, a
                        // 4-byte length and 2 bytes every time, while "abc" costs a tag and a
                        // 2-byte index once it is pooled.
                        JSONWriter.WriteString((String)jsonOb);
                    }
                    break;
                case TypeCode.UInt16:   //8
                    JSONWriter.WriteUInt16((UInt16)jsonOb);
                    break;
                case TypeCode.UInt32:   //10
                    JSONWriter.WriteUInt32((UInt32)jsonOb);
                    break;
                case TypeCode.UInt64:   //12
                    JSONWriter.WriteUInt64((UInt64)jsonOb);
                    break;
                // Char, Decimal and DateTime have no encoding, so they abort the whole
                // serialization.
                case TypeCode.Char: //4
                case TypeCode.Decimal: //15
                case TypeCode.DateTime: //16
                    throw new Exception(string.Format("Unsupported type when Serialize Json, type={0}", type.Name));
                default:
                    // Strings were handled above, so this catches arrays, lists and other
                    // collections; anything else is treated as an object with public fields.
                    if (jsonOb is System.Collections.IEnumerable) {
                        SerializeArray(jsonOb as System.Collections.IEnumerable, JSONWriter);
                    } else {
                        SerializeUserObject(jsonOb, type, JSONWriter);
                    }
                    break;
            }
        }
    }

    private static void SerializeDictionary(IDictionary dict, IJsonWriter JSONWriter) {
        // Entries are buffered first because the count, which is written before any entry, must
        // exclude skipped default values. Keys and values are both written as tagged items, so
        // each key keeps its own type.
        IDictionaryEnumerator itor = dict.GetEnumerator();
        List<object> keysList = new List<object>();
        List<object> valuesList = new List<object>();
        while (itor.MoveNext()) {
            if (! IsDefaultValue(itor.Entry.Value)) {
                keysList.Add(itor.Entry.Key);
                valuesList.Add(itor.Entry.Value);
            }
        }
        JSONWriter.WriteDictionary(keysList.Count);
        for (int i = 0; i < keysList.Count; ++i) {
            object key = keysList[i];
            SerializeObject(key, JSONWriter);
            SerializeObject(valuesList[i], JSONWriter);
        }
    }

    private static void SerializeArray(IEnumerable arr, IJsonWriter JSONWriter) {
        // Elements are gathered first because the count must be written before them.
        IEnumerator enumerator = arr.GetEnumerator();
        List<object> elems = new List<object>();
        while (enumerator.MoveNext()) {
            elems.Add(enumerator.Current);
        }
        // GetElementType is non-null only for arrays. A List<int> therefore falls back to object
        // and each element gets its own tag, while an int[] gets eJT_Int32 and untagged four-byte
        // elements.
        Type elementType = arr.GetType().GetElementType();
        if (elementType == null) {
            elementType = objectType;
        }
            
        JSONType jsonType = JSONType.eJT_UserObject;
        // Float elements are declared as eJT_Single, and WriteObject then encodes each one through
        // Float.
        if (elementType == typeof(Float)) {
            jsonType = JSONType.eJT_Single;
        } else {
            jsonType = GetJsonType(Type.GetTypeCode(elementType));
        }
            
        // For example, new int[]{1,2} writes the Array tag, the Int32 tag, count 2, then 01 00 00
        // 00 02 00 00 00.
        JSONWriter.WriteArray(jsonType, elems.Count);
        // 如果数组元素为简单类型, 则WriteObject来保证类型信息精确写入
        if (jsonType != JSONType.eJT_UserObject) {
            for (int i = 0; i < elems.Count; i++) {
                JSONWriter.WriteObject(jsonType, elems[i]);
            }
        } else { //不知道数组元素的具体类型或者是用户自定义类型
            foreach(var elem in elems) {
                SerializeObject(elem, JSONWriter);
            }
        }
    }

    //判断使用.net内建类型和自定义类型
    private static void SerializeUserObject(object jsonOb, Type type, IJsonWriter JSONWriter) {
        //fields
        FieldInfo[] fieldInfo = type.GetFields();
        // GetFields with no flags returns public fields only, and the filter below also drops
        // static ones, so properties and private state are never written.
        List<string> fieldNames = new List<string>();
        List<object> fieldValues = new List<object>();
        foreach (FieldInfo field in fieldInfo) {
            if (field.IsPublic && !field.IsStatic) {
                string name = field.Name;
                object value = field.GetValue(jsonOb);
                // Fields skipped here are absent from the output, so on reading they keep whatever
                // the type's constructor set.
                if (!IsDefaultValue(value)) {
                    fieldNames.Add(name);
                    fieldValues.Add(value);
                }
            }
        }
        // Field names go through SerializeObject, so names longer than two characters are stored
        // in the shared pool.
        JSONWriter.WriteUserObject(fieldNames.Count);
        for (int i = 0; i < fieldNames.Count; ++i) {
            string key = fieldNames[i];
            object value = fieldValues[i];
            SerializeObject(key, JSONWriter);
            SerializeObject(value, JSONWriter);
        }
    }


    //===============================DeSerialize=============================
    private static object DeserializeObject(IJsonReader JSONReader, Type type = null) {
        // switch-case: 调用不同的序列化或反序列化方法
        JSONType jType = JSONReader.ReadType();
        // type is the expected target type, or null when nothing is known, as for dictionary keys.
        // It only steers conversions for ints, floating values, arrays, dictionaries and objects;
        // for other scalar tags, the tag alone decides the result type.
        switch (jType) {
            case JSONType.eJT_Null:
                return null;
            case JSONType.eJT_Boolean:
                return JSONReader.ReadBoolean();
            case JSONType.eJT_SByte:
                return JSONReader.ReadSByte();
            case JSONType.eJT_Int16:
                return JSONReader.ReadInt16();
            case JSONType.eJT_Int32:
                // An Int32 read for a float or Float target is converted, so whole numbers can
                // fill floating fields.
                if (type == typeof(float)) {
                    return (float)JSONReader.ReadInt32();
                }
                if (type == typeof(Float)) {
                    return Float.New(JSONReader.ReadInt32());
                }
                return JSONReader.ReadInt32();
            case JSONType.eJT_Int64:
                return JSONReader.ReadInt64();

            case JSONType.eJT_Byte:
                return JSONReader.ReadByte();
            case JSONType.eJT_UInt16:
                return JSONReader.ReadUInt16();
            case JSONType.eJT_UInt32:
                return JSONReader.ReadUInt32();
            case JSONType.eJT_UInt64:
                return JSONReader.ReadUInt64();

            case JSONType.eJT_Single:
            case JSONType.eJT_Double:
                // Single and Double tags are both read with ReadSingle, since the writer stores
                // doubles as singles. The result is unwrapped through flt_value only for a float
                // target and is otherwise returned as it is.
                if (type == typeof(float)) {
                    return JSONReader.ReadSingle().flt_value;
                }
                return JSONReader.ReadSingle();
            case JSONType.eJT_String:
                return JSONReader.ReadString();
            //共享字符串
            case JSONType.eJT_SharedString:
                return JSONReader.ReadSharedString();
            case JSONType.eJT_Array:
                return DeserializeArray(type, JSONReader);
            case JSONType.eJT_Dictionary:
            case JSONType.eJT_UserObject:
                // Dictionary and user-object tags are read the same way: an object or IDictionary
                // target becomes a dictionary, and any other target is filled field by field.
                if (IDictType.IsAssignableFrom(type) || type == objectType) {
                    return DeserializeDictionary(type, JSONReader);
                } else {
                    //自定义用户类型用于反序列化
                    return DeserializeUserObject(type, JSONReader);
                }
            case JSONType.eJT_Enum:
                // Enums come back as plain ints; DeserializeArray converts them with Enum.ToObject
                // when its element type is an enum.
                return JSONReader.ReadInt32();
            default:
                throw new Exception("Unkown JSON type, type=" + type);
        }
    }

    private static object DeserializeDictionary(Type type, IJsonReader JSONReader) {
        Type itemType = null;
        // The value type comes from the second generic argument, such as int for
        // Dictionary<string,int>; non-generic dictionaries use object.
        var genArgs = type.GetGenericArguments();
        if (genArgs == null || genArgs.Length != 2) {
            itemType = objectType;
        } else {
            itemType = genArgs[1];
        }
        // An object target has no concrete type, so the entry point's defaultType is created
        // instead; either way the type needs a parameterless constructor.
        if (type == objectType) {
            type = defaultType;
        }
        IDictionary obj = Activator.CreateInstance(type) as IDictionary;
        int count = JSONReader.ReadInt32();
        for (int i = 0; i < count; ++i) {
            // Keys are read with no target type, so they keep whatever type their tag gives.
            object key = DeserializeObject(JSONReader);
            object value = DeserializeObject(JSONReader, itemType);
            // Add rejects a repeated key with an exception on the standard dictionary types.
            obj.Add(key, value);
        }
        return obj;
    }

    /// <summary>
    /// 对自定义类型的对象反序列化
    /// object-> user custom object type
    /// </summary>
    /// <param name="type"></param>
    /// <param name="JSONReader"></param>
    /// <returns></returns>
    private static object DeserializeUserObject(Type type, IJsonReader JSONReader) {
        // The type needs a parameterless constructor, or must be a value type.
        var ret = Activator.CreateInstance(type);
        // WriteMapLen  Name/value pairs in custom class
        int count = JSONReader.ReadInt32();
        for (int i = 0; i < count; ++i) {
            // Field names are expected to be strings.
            string key = (string)DeserializeObject(JSONReader);
            FieldInfo info = type.GetField(key);
            object value = null;
            // A name that matches no field still has its value read, so the reader stays aligned
            // with the next pair; the value is then dropped.
            if (info == null) {
                value = DeserializeObject(JSONReader, objectType);
            } else {
                value = DeserializeObject(JSONReader, info.FieldType);
            }
            if (info != null) {
                // Enum fields also accept names stored as strings, which are parsed with
                // Enum.Parse.
                if (info.FieldType.IsEnum && value is String) {
                    value = Enum.Parse(info.FieldType, value as String);
                }
                info.SetValue(ret, value);
            }
        }
        return ret;
    }

    //反序列化数组
    private static object DeserializeArray(Type type, IJsonReader JSONReader) {
        // DeserializeObject has already consumed the Array tag; next come the element tag and the
        // four-byte count written by WriteArray.
        JSONType jType = JSONReader.ReadType();
        int len = JSONReader.ReadInt32();
        Type elemType = type.GetElementType();
        Type listType = null;
        // For a generic IList target such as List<int>, the element type is its first generic
        // argument, and the items are copied into a new instance at the end.
        if (elemType == null && type.IsGenericType && typeof(IList).IsAssignableFrom(type)) {
            listType = type;
            elemType = type.GetGenericArguments()[0];
        }
        IList arr = null;
        // With a known element type, items are collected in an ArrayList and converted at the end;
        // otherwise a typed array is chosen from the element tag, and unlisted tags fall back to
        // object.
        if (elemType != null) {
            arr = new ArrayList();
        } else {
            switch (jType) {
                case JSONType.eJT_Boolean:
                    arr = new bool[len];
                    break;
                case JSONType.eJT_Byte:
                    arr = new byte[len];
                    break;
                case JSONType.eJT_UInt16:
                    arr = new UInt16[len];
                    break;
                case JSONType.eJT_UInt32:
                    arr = new UInt32[len];
                    break;
                case JSONType.eJT_UInt64:
                    arr = new UInt64[len];
                    break;
                case JSONType.eJT_SByte:
                    arr = new SByte[len];
                    break;
                case JSONType.eJT_Int16:
                    arr = new Int16[len];
                    break;
                case JSONType.eJT_Int32:
                    arr = new Int32[len];
                    break;
                case JSONType.eJT_Int64:
                    arr = new Int64[len];
                    break;
                case JSONType.eJT_String:
                    arr = new String[len];
                    break;
                case JSONType.eJT_Single:
                    arr = new Single[len];
                    break;
                case JSONType.eJT_Double:
                    arr = new Double[len];
                    break;
                default:
                    arr = new ArrayList();
                    elemType = objectType;
                    break;
            }
        }
        for (int i = 0; i < len; ++i) {
            object jsonOb = null;
            // 如果是非内建类型, 则type生效 当type==null时, 由JSONReader中保留的信息来保证类型正确
            if (jType != JSONType.eJT_UserObject) {
                jsonOb = JSONReader.ReadObject(jType);
            } else {    //不明确数组中元素的类型, 这个时候需要原型反射才知道
                jsonOb = DeserializeObject(JSONReader, elemType);
            }
            // These conversions adapt values to the declared element type: ints or Floats to
            // float, ints to Float, and ints or names to enum values.
            if (elemType == typeof(float)) {
                if (jsonOb is int) {
                    jsonOb = (float)(int)jsonOb;
                } else if (jsonOb is Float) {
                    jsonOb = (float)((Float)jsonOb).flt_value;
                }
            }
            if (elemType == typeof(Float) && jsonOb is int) {
                jsonOb = Float.New((int)jsonOb);
            }
            if (elemType != null && elemType.IsEnum) {
                if (jsonOb is string) {
                    jsonOb = Enum.Parse(elemType, jsonOb as string);
                } else {
                    jsonOb = Enum.ToObject(elemType, jsonOb);
                }
            }
            // Typed arrays were allocated at full length and are filled by index, while the
            // ArrayList grows through Add.
            if (elemType != null) {
                arr.Add(jsonOb);
            } else {
                arr[i] = jsonOb;
            }
        }
        // For example, a List<int> target with three Int32 elements collects three ints, then
        // returns a new List<int> holding them.
        if (listType != null) {
            IList list = Activator.CreateInstance(listType) as IList;
            foreach (object item in arr) {
                list.Add(item);
            }
            return list;
        }
        if (elemType != null) {
            // ArrayList.ToArray(Type) throws InvalidCastException if any item is not of elemType.
            return (arr as ArrayList).ToArray(elemType);
        }
        return arr;
    }

    // value值为默认值
    private static bool IsDefaultValue(object value) {
        if (! enableValueCheck) { //强制序列化所有值
            return false;
        }
        // null never counts as default, so null entries and fields are written as Null tags.
        if (value == null) {
            return false;
        }
        Type type = value.GetType();
        // An enum value counts as default when it equals the zero value that Activator creates for
        // its type.
        if (type.IsEnum) {
            object def = Activator.CreateInstance(type);
            return (value.Equals(def));
        }
        switch (Type.GetTypeCode(type)) {
            case TypeCode.Boolean:
                return (value.Equals(false));
            case TypeCode.Byte:
            case TypeCode.SByte:
            case TypeCode.Int16:
            case TypeCode.Int32:
            case TypeCode.Int64:
            case TypeCode.UInt16:
            case TypeCode.UInt32:
            case TypeCode.UInt64:
                return (value.Equals(0));
            case TypeCode.Single:
                return (value.Equals(0.0f));
            case TypeCode.Double:
                return (value.Equals(0.0d));
            case TypeCode.DBNull:
            case TypeCode.Empty:
                return true;
            case TypeCode.String:
                return (object.ReferenceEquals(value, null));
            // Object-typed values, such as user objects, arrays and dictionaries, are always
            // written.
            case TypeCode.Object:
                return false;
            // Char, Decimal and DateTime land here, so such a field or dictionary value throws
            // before SerializeObject is reached.
            default:
                throw (new Exception(string.Format("Unexpected type found in function IsDefaultValue. type={0} value={1}", type, value)));
        }
    }

    //将magic number与数据进行区分开
    public static bool IsFastJson(byte[] rawBytes) {
        // Null input, or input shorter than the four-byte magic, is rejected without reading.
        if(rawBytes == null || rawBytes.Length < 4) {
            return false;
        }
        for (int i = 0; i < 4; i++) {
            if(FastJson.FourCC[i] != rawBytes[i]) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Maps a type code to an array element tag; any unlisted code yields eJT_UserObject, which
    /// makes SerializeArray tag every element individually.
    /// </summary>
    private static JSONType GetJsonType(TypeCode tcode) {
        switch (tcode) {
            case TypeCode.Boolean:
                return JSONType.eJT_Boolean;
            case TypeCode.Byte:
                return JSONType.eJT_Byte;
            case TypeCode.UInt16:
                return JSONType.eJT_UInt16;
            case TypeCode.UInt32:
                return JSONType.eJT_UInt32;
            case TypeCode.UInt64:
                return JSONType.eJT_UInt64;
            case TypeCode.SByte:
                return JSONType.eJT_SByte;
            case TypeCode.Int16:
                return JSONType.eJT_Int16;
            case TypeCode.Int32:
                return JSONType.eJT_Int32;
            case TypeCode.Int64:
                return JSONType.eJT_Int64;
            case TypeCode.String:
                return JSONType.eJT_String;
            case TypeCode.Single:
                return JSONType.eJT_Single;
            case TypeCode.Double:
                return JSONType.eJT_Double;
            default:
                return JSONType.eJT_UserObject;
        }
    }

} //end class FastJson

} //end namespace
