/*
 * Assigns a small integer type descriptor to a .NET type or value for the binary JSON encoding.
 * The static constructor fills Code2Type before first use. Both GetTypeDesc overloads first look
 * up the value's TypeCode in that table. When the table holds -1, they fall back to checks for
 * custom and collection types. Descriptors match the TYPE_ constants, with TYPE_COMMON (0x12) as
 * the catch-all.
 */
namespace CybeLia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    public class JsonBinary
    {
        public const int MAX_COUNT = 0x3e8;
        public const int TYPE_ARRAY = 0x11;
        public const int TYPE_BOOLEAN = 2;
        public const int TYPE_BYTE = 5;
        public const int TYPE_CHAR = 3;
        public const int TYPE_COMMON = 0x12;
        public const int TYPE_DBASE = 14;
        public const int TYPE_DBASE1 = 15;
        public const int TYPE_DECINAL = 20;
        public const int TYPE_DOUBLE = 13;
        public const int TYPE_FIXED_FLOAT = 19;
        public const int TYPE_FLOAT = 12;
        public const int TYPE_INT16 = 6;
        public const int TYPE_INT32 = 8;
        public const int TYPE_INT64 = 10;
        public const int TYPE_INT_DICT = 0x10;
        public const int TYPE_NULL = 0;
        public const int TYPE_SBYTE = 4;
        public const int TYPE_STRING = 1;
        public const int TYPE_UINT16 = 7;
        public const int TYPE_UINT32 = 9;
        public const int TYPE_UINT64 = 11;
        /// <summary>
        /// Indexed by System.TypeCode and holds a descriptor or -1. It is public and writable, so
        /// any change here alters what both GetTypeDesc overloads return.
        /// </summary>
        public static int[] Code2Type;

        static JsonBinary()
        {
            // 128 slots cover every TypeCode value; the largest used here is String at 18.
            Code2Type = new int[0x80];
            InitCode2Type();
        }

        private static void InitCode2Type()
        {
            // Starting every slot at -1 makes TypeCodes with no entry, such as Empty, Object,
            // DBNull and DateTime, fall through to the type checks.
            for (int i = 0; i < Code2Type.Length; i++)
            {
                Code2Type[i] = -1;
            }
            // Most entries are the TypeCode minus one: Int32 (9) maps to 8, TYPE_INT32. String
            // (18) maps to 1 and Decimal (15) maps to 20.
            Code2Type[3] = 2;
            Code2Type[0x12] = 1;
            Code2Type[4] = 3;
            Code2Type[5] = 4;
            Code2Type[6] = 5;
            Code2Type[7] = 6;
            Code2Type[8] = 7;
            Code2Type[9] = 8;
            Code2Type[10] = 9;
            Code2Type[11] = 10;
            Code2Type[12] = 11;
            Code2Type[13] = 12;
            Code2Type[14] = 13;
            Code2Type[15] = 20;
        }

        public static int GetTypeDesc(Type t)
        {
            // Enums report the TypeCode of their underlying type, so an int-based enum maps to
            // TYPE_INT32 here.
            int index = (int)Type.GetTypeCode(t);
            int num2 = Code2Type[index];
            if (num2 != -1)
            {
                return num2;
            }
            // Order matters: a Dbase type that is also an IList is reported as 14, not as an
            // array.
            if (typeof(Dbase).IsAssignableFrom(t))
            {
                return 14;
            }
            if (typeof(IList).IsAssignableFrom(t))
            {
                return 0x11;
            }
            if (typeof(Dictionary<string, object>).IsAssignableFrom(t))
            {
                return 15;
            }
            if (typeof(Dictionary<int, object>).IsAssignableFrom(t))
            {
                return 0x10;
            }
            return 0x12;
        }

        public static int GetTypeDesc(object v)
        {
            if (v == null)
            {
                // A null value cannot be asked for its type, so it is answered before the table
                // lookup as TYPE_NULL.
                return 0;
            }
            int index = (int)Type.GetTypeCode(v.GetType());
            int num2 = Code2Type[index];
            if (num2 != -1)
            {
                return num2;
            }
            // Only this overload reports Float, as 0x13 (TYPE_FIXED_FLOAT).
            if (v is Float)
            {
                return 0x13;
            }
            if (v is Dbase)
            {
                return 14;
            }
            if (v is IList)
            {
                return 0x11;
            }
            if (v is Dictionary<string, object>)
            {
                return 15;
            }
            if (v is Dictionary<int, object>)
            {
                return 0x10;
            }
            return 0x12;
        }
    }
}
