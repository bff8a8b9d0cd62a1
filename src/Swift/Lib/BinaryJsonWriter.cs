/*
 * Serializes values into a growable byte buffer in a tagged, little-endian binary format, then
 * assembles the final byte image. Most public Write methods emit a one-byte JSONType tag followed
 * by the raw value, while container methods emit only a tag and an element count, so callers must
 * know sizes up front and then write exactly that many entries. Strings are stored either inline
 * or as two-byte indexes into a pool. GetBytes writes the pool out, placing the magic number, then
 * the pool, then the body. The private Write overloads, WriteBytes and EnsureCapacity all advance
 * the single offset cursor.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Swift.Lib {
    public class BinaryJsonWriter : IJsonWriter {
        /// <summary>
        /// Working buffer: only the first offset bytes hold data, and the rest is spare capacity
        /// that EnsureCapacity reallocates.
        /// </summary>
        private byte [] stream;
        /// <summary>
        /// Next write position, and also the body length that GetBytes copies out.
        /// </summary>
        private int offset;
        //string池，存放共享字符串
        private List<string> stringPool = new List<string>();

        /// <summary>
        /// capacity is only the starting size, and writes beyond it grow the buffer, so a value
        /// that is too small costs copies rather than correctness.
        /// </summary>
        public BinaryJsonWriter(int capacity = 128 * 1024) {
            stream = new byte[capacity];
        }

        public void WriteBoolean(bool value) {
            Write((byte)JSONType.eJT_Boolean);
            Write(value);
        }
        public void WriteSByte(sbyte value) {
            Write((byte)JSONType.eJT_SByte);
            Write(value);
        }
        public void WriteInt16(Int16 value) {
            Write((byte)JSONType.eJT_Int16);
            Write(value);
        }
        public void WriteInt32(Int32 value) {
            Write((byte)JSONType.eJT_Int32);
            Write(value);
        }
        public void WriteInt64(Int64 value) {
            Write((byte)JSONType.eJT_Int64);
            Write(value);
        }
        public void WriteByte(byte value) {
            Write((byte)JSONType.eJT_Byte);
            Write(value);
        }
        public void WriteUInt16(UInt16 value) {
            Write((byte)JSONType.eJT_UInt16);
            Write(value);
        }
        public void WriteUInt32(UInt32 value) {
            Write((byte)JSONType.eJT_UInt32);
            Write(value);
        }
        public void WriteUInt64(UInt64 value) {
            Write((byte)JSONType.eJT_UInt64);
            Write(value);
        }
        public void WriteSingle(Single value) {
            Write((byte)JSONType.eJT_Single);
            Write(value);
        }
        /// <summary>
        /// The tag written is eJT_Single, so a reader sees a Single, not a Double, and the value
        /// keeps only float precision.
        /// </summary>
        public void WriteDouble(Double value) {
            //double类型和float类型都存储为5个字节
            WriteSingle((Single)value);
        }
        /// <summary>
        /// The argument is ignored: only the tag byte is written, with no payload.
        /// </summary>
        public void WriteNull(object value) {
		    Write((byte)JSONType.eJT_Null);
        }
        public void WriteString(string value) {
            Write((byte)JSONType.eJT_String);
            Write(value, false);
        }
        /// <summary>
        /// Writes a two-byte pool index instead of the text, so writing the same string twice
        /// reuses one pool entry.
        /// </summary>
        public void WriteSharedString(string value) {
            Write((byte)JSONType.eJT_SharedString);
            Write(value, true);
        }
        /// <summary>
        /// Enum类型写入需要特别处理保证精确写入
        /// 方案1:Enum -> int, int写入 (有序)
        /// 方案2:Enum -> int -> string, string写入, 读取时如果目标类型为enum才反解（无序）
        /// </summary>
        /// <param name="value"></param>
        public void WriteEnum(int value) {
            Write((byte)JSONType.eJT_Enum);
            Write(value);
        }
        /// <param name="count">写入之前,需要知道数组的元素个数</param>
        public void WriteArray(JSONType elemType, int count) {
            // Layout is the array tag, the element tag, then a four-byte count; the element tag
            // tells the reader how every element that follows is encoded.
            Write((byte)JSONType.eJT_Array);
            Write((byte)elemType);
            Write(count);
        }
        /// <summary>
        /// Writes the same bytes as the other overload; only the parameter order differs.
        /// </summary>
        public void WriteArray(int count, JSONType elemType) {
            Write((byte)JSONType.eJT_Array);
            Write((byte)elemType);
            Write(count);
        }
        public void WriteDictionary(int count) {
            Write((byte)JSONType.eJT_Dictionary);
            Write(count);
        }
        //内置类型的write接口：直接写入value
        public void WriteObject(JSONType type, object value) {
            // No tag is written, because the array header already names the element type. Float is
            // tested before the type checks, so Float elements use their own encoding whatever
            // type says.
            if (value is Float) {
                this.Write(((Float)value).flt_value);
            } else if (type == JSONType.eJT_Boolean) {
                this.Write((bool)value);
            } else if (type == JSONType.eJT_SByte) {
                this.Write((sbyte)value);
            } else if (type == JSONType.eJT_Byte) {
                this.Write((byte)value);
            } else if (type == JSONType.eJT_String || type == JSONType.eJT_SharedString) {
                this.Write((string)value, true);//视为共享字符串
            } else if (type == JSONType.eJT_UInt16) {
                this.Write((UInt16)value);
            } else if (type == JSONType.eJT_UInt32) {
                this.Write((UInt32)value);
            } else if (type == JSONType.eJT_UInt64) {
                this.Write((UInt64)value);
            } else if (type == JSONType.eJT_Int16) {
                this.Write((Int16)value);
            } else if (type == JSONType.eJT_Int32) {
                this.Write((Int32)value);
            } else if (type == JSONType.eJT_Int64) {
                this.Write((Int64)value);
            } else if (type == JSONType.eJT_Single) {
                this.Write((Single)value);
            } else if (type == JSONType.eJT_Double) {
                // Double elements are narrowed to Single before encoding, which matches
                // WriteDouble.
                this.Write((Single)(Double)value);
            } else {
                // Any other tag, such as eJT_UserObject, has no raw form and throws.
                throw new Exception("[BinaryJsonWriter] Invalid type! type=" + type.ToString());
            }
        }
        //将自定义对象的内容写入JSONWriter
        public void WriteUserObject(int count) {
            // Like WriteDictionary, this writes only the tag and the pair count; the caller then
            // writes each name and value as tagged items.
            Write((byte)JSONType.eJT_UserObject);
            Write(count);
        }
        
        /// <summary>
        /// Output is four magic bytes, then the pool header, then the body; for example a pool
        /// holding only "abc" gives the header 01 00 03 61 62 63. The pool and buffer are only
        /// read, so the call can be repeated and further writes still work afterwards.
        /// </summary>
        public byte[] GetBytes() {
            //拷贝一份stream以保证GetBytes方法的幂等性
            MemoryStream header = new MemoryStream();
            // The pool count takes two bytes, low byte first.
            UInt16 count = (UInt16)stringPool.Count;
            header.WriteByte((byte)count);
            header.WriteByte((byte)(count >> 8));
            foreach (string str in stringPool) {
                byte [] strBytes = Encoding.UTF8.GetBytes(str);
                //长度编码
                long len = strBytes.Length;
                // Lengths use seven bits per byte, low bits first, with the high bit set on every
                // byte except the last: 300 becomes 0xAC then 0x02.
                while ((len & ~0x7F) != 0) {
                    header.WriteByte((byte)((len & 0x7f) | 0x80));
                    len >>= 7;
                }
                header.WriteByte((byte)len);
                header.Write(strBytes, 0, strBytes.Length);
            }
            // GetBuffer returns the underlying array, which can be longer than the data, so the
            // real length is taken from the stream's end position.
            byte[] buffer = header.GetBuffer();
            int headerLen = (int)header.Seek(0, SeekOrigin.End); 
            header.Close();

            byte[] fileBytes = new byte[4 + headerLen + this.offset];
            //拷贝magic number
            Array.Copy(FastJson.FourCC, 0, fileBytes, 0, 4);
            //拷贝string-pool
            Array.Copy(buffer, 0, fileBytes, 4, headerLen);
            //拷贝stream buffer
            Array.Copy(this.stream, 0, fileBytes, headerLen + 4, offset);
            return fileBytes;
        }

        //内置类型写入需要特别处理保证精确写入
        void Write(bool value) {
            // Booleans take one byte: 1 for true, 0 for false.
            if (value) {
                Write((byte)1);
            } else {
                Write((byte)0);
            }
        }
        void Write(sbyte value) {
            // Calling EnsureCapacity before each store keeps every offset++ inside the array.
            EnsureCapacity(1);
            this.stream[offset++] = (byte)value;
        }
        void Write(Int16 value) {
            EnsureCapacity(2);
            this.stream[offset++] = (byte)value;
            this.stream[offset++] = (byte)(value >> 8);
        }
        void Write(Int32 value) {
            // Multi-byte integers are written low byte first, so the Int32 0x01020304 becomes 04
            // 03 02 01.
            EnsureCapacity(4);
            this.stream[offset++] = (byte)value;
            this.stream[offset++] = (byte)(value >> 8);
            this.stream[offset++] = (byte)(value >> 16);
            this.stream[offset++] = (byte)(value >> 24);
        }
        void Write(Int64 value) {
            EnsureCapacity(8);
            this.stream[offset++] = (byte)value;
            this.stream[offset++] = (byte)(value >> 8);
            this.stream[offset++] = (byte)(value >> 16);
            this.stream[offset++] = (byte)(value >> 24);
            this.stream[offset++] = (byte)(value >> 32);
            this.stream[offset++] = (byte)(value >> 40);
            this.stream[offset++] = (byte)(value >> 48);
            this.stream[offset++] = (byte)(value >> 56);
        }
        void Write(byte value) {
            EnsureCapacity(1);
            this.stream[offset++] = (byte)value;
        }
        void Write(UInt16 value) {
            EnsureCapacity(2);
            this.stream[offset++] = (byte)value;
            this.stream[offset++] = (byte)(value >> 8);
        }

        void Write(UInt32 value) {
            EnsureCapacity(4);
            this.stream[offset++] = (byte)value;
            this.stream[offset++] = (byte)(value >> 8);
            this.stream[offset++] = (byte)(value >> 16);
            this.stream[offset++] = (byte)(value >> 24);
        }

        void Write(UInt64 value) {
            EnsureCapacity(8);
            this.stream[offset++] = (byte)value;
            this.stream[offset++] = (byte)(value >> 8);
            this.stream[offset++] = (byte)(value >> 16);
            this.stream[offset++] = (byte)(value >> 24);
            this.stream[offset++] = (byte)(value >> 32);
            this.stream[offset++] = (byte)(value >> 40);
            this.stream[offset++] = (byte)(value >> 48);
            this.stream[offset++] = (byte)(value >> 56);
        }

        /// <summary>
        /// 关于float:
        /// 0.4f浮点数8421码 0011 1110 1100 1100 1100 1100 1100 1101
        /// IEEE754 当float转double,则有误差
        ///  -> 8421码  0.40000000596046448
        ///  -> 0.4f   8421码 0.4000000059604644775390625
        ///  相当于double表示精度更高,所以4个字节的float写入4个字节表示时是存在精度丢失风险的
        /// 关于编码:
        /// 采用编码解决精度丢失问题编码空间{0,INT_MAX}; 编码体积[4, 8]
        /// float -> int -> {4byte | 8byte}
        /// 153533268 -> [{76, 68, 57, 9} | {204, 204, 132, 36, 0, 0, 0, 0}]
        /// </summary>
        void Write(Single value) {
            // Both floating overloads wrap the value in Float and write its internal_value through
            // whichever Write overload matches that field's type, so the bytes follow Float's
            // encoding.
            Float flt = Float.New(value);
            Write(flt.internal_value);
        }
        void Write(Double value) {
            Float flt = Float.New(value);
            Write(flt.internal_value);
        }
        void Write(string value, bool shared) {
            // 是否使用共享字符串
            if (shared) {
                // Linear search of the pool: i stops at the matching index, or at Count when
                // nothing matches, which is exactly the index the newly added string receives.
                int i = 0;
                for (; i < stringPool.Count; i++) {
                    if ( stringPool[i].Equals(value) ) {  //找到相同的字符串
                        break;
                    }
                }
                if (i >= stringPool.Count) {
                    stringPool.Add(value);    //stringPool don't have the same string, add it
                }
                if (i > 0xFFFF) {
                    throw new System.Exception("[BinaryJsonWriter] Failed to write shared string, index must less than 0xffff(maxsimum short)");
                }
                this.Write((UInt16)i);   // UInt16
            } else {    // 如果不需要共享字符串优化, 则使用bytes
                // Inline strings are a four-byte byte count followed by the UTF-8 bytes, so "ab"
                // becomes 02 00 00 00 61 62.
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
                this.Write(bytes.Length);
                this.WriteBytes(bytes);
            }
        }

        /// <summary>
        /// Copies raw bytes with no tag or length, so callers must add any framing themselves.
        /// </summary>
        public void WriteBytes(byte[] bytes) {
            EnsureCapacity(bytes.Length);
            Array.Copy(bytes, 0, this.stream, this.offset, bytes.Length);   //copy into stream buffer
            this.offset += bytes.Length;
        }

        /// <summary>
        /// Grows to double the current size, or to the exact required size if that is larger. A
        /// full 128 KiB buffer that needs 1 more byte becomes 256 KiB; one that needs 300 KiB
        /// becomes 428 KiB. Array.Resize keeps the existing contents.
        /// </summary>
        private void EnsureCapacity(int extra) {
            int required = this.offset + extra;
            if (required > this.stream.Length) {
                int newSize = Math.Max(this.stream.Length * 2, required);
                Array.Resize(ref this.stream, newSize);
            }
        }
    } //end class
} //end namespace
