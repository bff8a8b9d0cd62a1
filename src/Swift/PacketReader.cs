/*
 * Decodes big-endian binary data from a byte array by moving one cursor, seek, forward through
 * fixed-width integers, IEEE floats, 7-bit varints, and length-prefixed strings and buffers. Each
 * read starts at seek and leaves it just past the bytes it consumed, so calls must follow the
 * order the data was written. The length-prefixed readers share one convention: a zero length is
 * followed by a marker byte, where 1 gives an empty value and anything else gives null. The offset
 * and len arguments are checked only in the constructor, and later reads are bounded by the whole
 * array.
 */
using System;
using System.Text;

namespace Swift
{
	public class PacketReader
	{
		/// <summary>
		/// Absolute index into content, not relative to offset. It starts at offset.
		/// </summary>
		private int seek;
		private byte[] content;
		/// <summary>
		/// Used only to set the starting value of seek.
		/// </summary>
		private int offset;

		public PacketReader(byte[] bs) : this(bs, 0, bs.Length)
		{

		}

		public PacketReader(byte[] bs, int offset, int len)
		{
			if (bs == null)
			{
				throw new Exception("输入流不能为空。");
			}
			if (offset < 0 || len < 0)
			{
				throw new Exception("offset && len 不能为负。");
			}
			if (offset + len > bs.Length)
			{
				throw new Exception("允许访问的下标可能会超出buffer数组。");
			}
			this.content = bs;
			this.offset = offset;
			this.seek = this.offset;
		}

		/// <summary>
		/// Returns the whole backing array, including any bytes outside the offset and len window.
		/// </summary>
		public byte[] GetArray()
		{
			return this.content;
		}

		/// <summary>
		/// Requires num bytes between seek and the end of the array. Only the buffer readers call
		/// it; the string readers rely on Encoding.UTF8.GetString rejecting an out-of-range span.
		/// </summary>
		private void CheckLength(int num)
		{
			if (num < 0 || num > this.content.Length - this.seek)
			{
				throw new Exception("长度超出buffer范围。");
			}
		}

		public int ReadInt8()
		{
			return (int)(sbyte)this.content[this.seek++];
		}
		public uint ReadUint8()
		{
			return (uint)this.content[this.seek++];
		}
		public int ReadInt16()
		{
			// The first byte goes through sbyte so the sign extends, so FF FE reads as -2.
			return (int)(sbyte)this.content[this.seek++] << 8 | ((int)this.content[this.seek++] & 255);
		}

		public uint ReadUint16()
		{
			// Nothing is sign-extended here, so FF FE reads as 65534.
			return (uint)(this.content[this.seek++] << 8) | ((uint)this.content[this.seek++] & 255u);
		}

		public int ReadInt32()
		{
			return (int)(sbyte)this.content[this.seek++] << 24 | ((int)this.content[this.seek++] & 255) << 16 | ((int)this.content[this.seek++] & 255) << 8 | ((int)this.content[this.seek++] & 255);
		}

		public uint ReadUint32()
		{
			return (uint)(this.content[this.seek++] << 24 | ((int)this.content[this.seek++] & 255) << 16 | ((int)this.content[this.seek++] & 255) << 8) | ((uint)this.content[this.seek++] & 255u);
		}

		public long ReadInt64()
		{
			return (long)(sbyte)this.content[this.seek++] << 56 | ((long)this.content[this.seek++] & 255L) << 48 | ((long)this.content[this.seek++] & 255L) << 40 | ((long)this.content[this.seek++] & 255L) << 32 | ((long)this.content[this.seek++] & 255L) << 24 | ((long)this.content[this.seek++] & 255L) << 16 | ((long)this.content[this.seek++] & 255L) << 8 | ((long)this.content[this.seek++] & 255L);
		}
		
		public ulong ReadUint64()
		{
			return (ulong)this.content[this.seek++] << 56 | ((ulong)this.content[this.seek++] & 255uL) << 48 | ((ulong)this.content[this.seek++] & 255uL) << 40 | ((ulong)this.content[this.seek++] & 255uL) << 32 | ((ulong)this.content[this.seek++] & 255uL) << 24 | ((ulong)this.content[this.seek++] & 255uL) << 16 | ((ulong)this.content[this.seek++] & 255uL) << 8 | ((ulong)this.content[this.seek++] & 255uL);
		}

		/// <summary>
		/// Consumes eight bytes as a big-endian Int64 and passes the raw value to Float.New.
		/// </summary>
		public Float ReadFixedFloat()
		{
			return Float.New(this.ReadInt64());
		}

		public bool ReadBool()
		{
			return this.ReadInt8() != 0;
		}

		/// <summary>
		/// The bytes arrive most significant first. On little-endian hosts they are stored in
		/// reverse so BitConverter sees native order.
		/// </summary>
		public float ReadFloat()
		{
			byte[] array = new byte[4];
			if (BitConverter.IsLittleEndian)
			{
				array[3] = (byte)this.ReadInt8();
				array[2] = (byte)this.ReadInt8();
				array[1] = (byte)this.ReadInt8();
				array[0] = (byte)this.ReadInt8();
			}
			else
			{
				array[0] = (byte)this.ReadInt8();
				array[1] = (byte)this.ReadInt8();
				array[2] = (byte)this.ReadInt8();
				array[3] = (byte)this.ReadInt8();
			}
			return BitConverter.ToSingle(array, 0);
		}

		public decimal ReadDecimal()
		{
			// Consumes eight bytes through ReadDouble. Convert.ToDecimal throws OverflowException
			// for NaN, infinity or a magnitude beyond the decimal range.
			return Convert.ToDecimal(this.ReadDouble());
		}

		public double ReadDouble()
		{
			byte[] array = new byte[8];
			if (BitConverter.IsLittleEndian)
			{
				array[7] = (byte)this.ReadInt8();
				array[6] = (byte)this.ReadInt8();
				array[5] = (byte)this.ReadInt8();
				array[4] = (byte)this.ReadInt8();
				array[3] = (byte)this.ReadInt8();
				array[2] = (byte)this.ReadInt8();
				array[1] = (byte)this.ReadInt8();
				array[0] = (byte)this.ReadInt8();
			}
			else
			{
				array[0] = (byte)this.ReadInt8();
				array[1] = (byte)this.ReadInt8();
				array[2] = (byte)this.ReadInt8();
				array[3] = (byte)this.ReadInt8();
				array[4] = (byte)this.ReadInt8();
				array[5] = (byte)this.ReadInt8();
				array[6] = (byte)this.ReadInt8();
				array[7] = (byte)this.ReadInt8();
			}
			return BitConverter.ToDouble(array, 0);
		}

		public string ReadString()
		{
			// The length is a single unsigned byte, so at most 255 UTF-8 bytes. A zero length
			// consumes one more marker byte.
			int num = (int)this.ReadUint8();
			if (num == 0)
			{
				if (this.ReadInt8() != 1)
				{
					return null;
				}
				return "";
			}
			string @string;
			try
			{
				@string = Encoding.UTF8.GetString(this.content, this.seek, num);
			}
			finally
			{
				// Runs in finally, so seek moves past the payload even if decoding throws.
				this.seek += num;
			}
			return @string;
		}
		public string ReadString2()
		{
			// Same layout as ReadString, but with a two-byte big-endian length of up to 65535.
			int num = (int)this.ReadUint16();
			if (num == 0)
			{
				if (this.ReadInt8() != 1)
				{
					return null;
				}
				return "";
			}
			string @string;
			try
			{
				@string = Encoding.UTF8.GetString(this.content, this.seek, num);
			}
			finally
			{
				this.seek += num;
			}
			return @string;
		}
		public string ReadString4()
		{
			// The four-byte length is cast to int. Values of 2^31 or more become negative, and
			// GetString then throws.
			int num = (int)this.ReadUint32();
			if (num == 0)
			{
				if (this.ReadInt8() != 1)
				{
					return null;
				}
				return "";
			}
			string @string;
			try
			{
				@string = Encoding.UTF8.GetString(this.content, this.seek, num);
			}
			finally
			{
				this.seek += num;
			}
			return @string;
		}

		public byte[] ReadBuffer()
		{
			int num = (int)this.ReadUint8();
			if (num == 0)
			{
				if (this.ReadInt8() != 1)
				{
					return null;
				}
				return new byte[0];
			}
			else
			{
				// Bounds check before the copy, so an oversized length throws and seek stays after
				// the prefix.
				this.CheckLength(num);
				byte[] array = new byte[num];
				Buffer.BlockCopy(this.content, this.seek, array, 0, num);
				this.seek += num;
				return array;
			}
		}
		public byte[] ReadBuffer2()
		{
			int num = (int)this.ReadUint16();
			if (num == 0)
			{
				if (this.ReadInt8() != 1)
				{
					return null;
				}
				return new byte[0];
			}
			this.CheckLength(num);
			byte[] array = new byte[num];
			Buffer.BlockCopy(this.content, this.seek, array, 0, num);
			this.seek += num;
			return array;
		}
		public byte[] ReadBuffer4()
		{
			int num = (int)this.ReadUint32();
			if (num == 0)
			{
				if (this.ReadInt8() != 1)
				{
					return null;
				}
				return new byte[0];
			}
			this.CheckLength(num);
			byte[] array = new byte[num];
			Buffer.BlockCopy(this.content, this.seek, array, 0, num);
			this.seek += num;
			return array;
		}


		/// <summary>
		/// The setter is not range-checked. Callers use it to rewind or skip, and the next read
		/// fails with an index exception if seek lands outside the array.
		/// </summary>
		public int Seek
		{
			get
			{
				return this.seek;
			}
			set
			{
				this.seek = value;
			}
		}

		public int ReadVarLenInt32()
		{
			// Reinterprets the bits without zigzag decoding, so a varint of 0xFFFFFFFF gives -1.
			return (int)this.ReadVarLenUint32();
		}

		/// <summary>
		/// Each byte adds its low 7 bits, least significant group first, and a set high bit means
		/// another byte follows. For example, AC 02 gives 0x2C | (2 &lt;&lt; 7) = 300. Shifts of 0,
		/// 7, 14, 21 and 28 allow five bytes, and a sixth continuation byte throws.
		/// </summary>
		public uint ReadVarLenUint32()
		{
			int num = 0;
			uint num2 = 0u;
			while (num < 32)
			{
				byte b = this.content[this.seek++];
				num2 |= ((b & 127u) << num);
				bool flag = ((int)b & 128) == 0;
				if (flag)
				{
					return num2;
				}
				num += 7;
			}
			throw new Exception("读取Uint32出错");
		}

		public long ReadVarLenInt64()
		{
			return (long)this.ReadVarLenUint64();
		}

		/// <summary>
		/// Same scheme widened to 64 bits: shifts 0 through 63 allow ten bytes before the loop ends
		/// and throws.
		/// </summary>
		public ulong ReadVarLenUint64()
		{
			int num = 0;
			ulong num2 = 0uL;
			while (num < 64)
			{
				byte b = this.content[this.seek++];
				num2 |= (((ulong)b & 127uL) << num);
				bool flag = ((int)b & 128) == 0;
				if (flag)
				{
					return num2;
				}
				num += 7;
			}
			throw new Exception("读取Uint64出错");
		}
		public string ReadVarLenString()
		{
			// Uses a varint length prefix, otherwise the same as ReadString, including the
			// zero-length marker byte.
			int num = (int)this.ReadVarLenUint32();
			if (num == 0)
			{
				if (this.ReadInt8() != 1)
				{
					return null;
				}
				return "";
			}
			string @string;
			try
			{
				@string = Encoding.UTF8.GetString(this.content, this.seek, num);
			}
			finally
			{
				this.seek += num;
			}
			return @string;
		}

		public byte[] ReadVarLenBuffer()
		{
			int num = (int)this.ReadVarLenUint32();
			if (num == 0)
			{
				if (this.ReadInt8() != 1)
				{
					return null;
				}
				return new byte[0];
			}
			this.CheckLength(num);
			byte[] array = new byte[num];
			Buffer.BlockCopy(this.content, this.seek, array, 0, num);
			this.seek += num;
			return array;
		}
		
	}
}
