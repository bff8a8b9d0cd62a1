/*
 * Reads a compact binary encoding of JSON values from a byte array by advancing one shared read
 * offset. The constructor skips a 4-byte header and then loads a string pool: a 16-bit count
 * followed by that many strings, each given as a variable-length byte count and UTF-8 bytes. After
 * that, callers alternate ReadType and ReadObject, and string values arrive as 16-bit indexes into
 * the pool through ReadSharedString. Every Read method consumes its bytes from the current offset,
 * so calls must follow the exact order the data was written in.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace Swift.Lib {
    public class BinaryJsonReader: IJsonReader {
        private byte[] buffer;
        private int offset;
        /// <summary>
        /// Stays null when the pool count is zero, so there are no strings to look up in that case.
        /// </summary>
        private List<string> stringPool;

        public BinaryJsonReader(byte[] buffer) {
            this.buffer = buffer;
            // The first 4 bytes are skipped unread, and the pool count starts at index 4.
            this.offset = 4;
            if (buffer == null) throw new Exception("[BinaryJsonReader] Construct a empty buffer");
			ushort cnt = ReadUInt16();
			if (cnt > 0) {
				stringPool = new List<string>();
			}
			for (uint i = 0; i < cnt; i++) {
				int length = ReadVarLenInt();
				string str = System.Text.Encoding.UTF8.GetString(buffer, offset, length);
				offset += length;
				stringPool.Add(str);
			}
        }
        public JSONType ReadType() {
            return (JSONType)ReadByte();
        }
		/// <summary>
		/// Returns the value boxed as object and picks the reader from the type tag, so the tag
		/// from ReadType must be read first. A tag not listed here throws.
		/// </summary>
		public object ReadObject(JSONType type) {
			switch (type) {
				case JSONType.eJT_Boolean: return ReadBoolean();
				case JSONType.eJT_Byte: return ReadByte();
				case JSONType.eJT_UInt16: return ReadUInt16();
				case JSONType.eJT_UInt32: return ReadUInt32();
				case JSONType.eJT_UInt64: return ReadUInt64();
				case JSONType.eJT_SByte: return ReadSByte();
				case JSONType.eJT_Int16:  return ReadInt16();
				case JSONType.eJT_Int32: return ReadInt32();
				case JSONType.eJT_Int64: return ReadInt64();
				case JSONType.eJT_String: return ReadSharedString();
                case JSONType.eJT_Single: return ReadSingle();
                case JSONType.eJT_Double: return ReadSingle();
				default: throw new Exception("[BinaryJsonReader] Failed to ReadObject!  type=" + type.ToString());
			}
        }
        /// <summary>
        /// Decodes 7 bits per byte, lowest group first, with the high bit marking that another byte
        /// follows. For bytes 0xAC 0x02, 0x2C gives 44 and 0x02 shifted left by 7 adds 256, for a
        /// total of 300. At most five bytes are read, and if the fifth still has its high bit set
        /// the method throws.
        /// </summary>
        public int ReadVarLenInt() {
            int iOffset = 0;
            uint val = 0;
			for (; iOffset < 32; iOffset += 7) {
				byte b = buffer[offset++];
				val |= (uint)((b & 0x7f) << iOffset);
				if ((b & 0x80) == 0) {
					return (int)val;
				}
			}
            throw new Exception("[BinaryJsonReader] Failed to Read variable length int32");
        }
        public long ReadInt64() {
           // BitConverter reads the bytes in the platform's byte order, as do the other fixed-size
           // reads below.
           long val = System.BitConverter.ToInt64(buffer, offset);
           offset += sizeof(long);
           return val;
        }
        // -------------------------------
        public int ReadInt32() {
			int val = System.BitConverter.ToInt32(buffer, offset);
			offset += sizeof(int);
			return val;
        }
        // -------------------------------
        public short ReadInt16() {
			short val = System.BitConverter.ToInt16(buffer, offset);
			offset += sizeof(short);
			return val;
        }
        // -------------------------------
        public sbyte ReadSByte() {
            return (sbyte)buffer[offset++];
        }
        // -------------------------------
        public ulong ReadUInt64() {
			ulong val = System.BitConverter.ToUInt64(buffer, offset);
			offset += sizeof(ulong);
			return val;
        }
        // -------------------------------
        public uint ReadUInt32() {
			uint val = System.BitConverter.ToUInt32(buffer, offset);
			offset += sizeof(uint);
			return val;
        }
        // -------------------------------
        public ushort ReadUInt16() {
			ushort val = System.BitConverter.ToUInt16(buffer, offset);
			offset += sizeof(ushort);
			return val;
        }
        // -------------------------------
        public byte ReadByte() {
            return buffer[offset++];
        }
        // -------------------------------
        public bool ReadBoolean() {
			// Any nonzero byte gives true.
			bool val = System.BitConverter.ToBoolean(buffer, offset);
			offset += sizeof(bool);
			return val;
        }
        // -------------------------------
        public Float ReadSingle() {
            Float val = Float.zero;
            // The 8 raw bytes go straight into the Float's internal value, with no floating-point
            // conversion.
            val.internal_value = System.BitConverter.ToInt64(buffer, offset);
            offset += sizeof(long);
            return val;
        }
        // -------------------------------
        public Float ReadDouble() {
            Float val = Float.zero;
            val.internal_value = System.BitConverter.ToInt64(buffer, offset);
            offset += sizeof(long);
            return val;
        }
        // -------------------------------
        public string ReadSharedString() {
			// An index beyond the end of the pool makes the list indexer throw.
			ushort index = this.ReadUInt16();
			string val = (string)this.stringPool[(int)index];
			return val;
        }
        // -------------------------------
        public string ReadString() {
			// Unlike pool entries, this string's length prefix is a fixed 4-byte int, not a
			// variable-length one.
			int length = ReadInt32();
			string val = System.Text.Encoding.UTF8.GetString(buffer, offset, length);
			offset += length;
			return val;
        }
    }
}
