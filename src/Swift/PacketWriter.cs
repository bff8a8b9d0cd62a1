using System;
using System.Text;

namespace Swift
{
    /// <summary>
    /// Big-endian writer, the inverse of PacketReader. A length of 0 is followed by one byte: 1
    /// for an empty string or buffer, 0 for null. ToArray returns everything up to the furthest
    /// position written, even after Seek moved back, and then empties the writer for reuse.
    /// </summary>
    public class PacketWriter
    {
        [ThreadStatic]
        private static PacketWriter curWriter;

        private byte[] content = new byte[1024];
        private int seek;
        private int length;

        /// <summary>
        /// One reusable writer per thread, emptied each time it is taken, so a write that threw
        /// before its ToArray leaves nothing behind.
        /// </summary>
        public static PacketWriter CurWriter
        {
            get
            {
                if (curWriter == null)
                {
                    curWriter = new PacketWriter();
                }
                curWriter.seek = 0;
                curWriter.length = 0;
                return curWriter;
            }
        }

        public int Seek
        {
            get { return this.seek; }
            set { this.seek = value; }
        }

        public byte[] ToArray()
        {
            byte[] array = new byte[this.length];
            Buffer.BlockCopy(this.content, 0, array, 0, this.length);
            this.seek = 0;
            this.length = 0;
            return array;
        }

        private void WriteBytes(byte[] bs, int offset, int len)
        {
            if (this.seek + len > this.content.Length)
            {
                Array.Resize(ref this.content, Math.Max(this.content.Length * 2, this.seek + len));
            }
            Buffer.BlockCopy(bs, offset, this.content, this.seek, len);
            this.seek += len;
            if (this.seek > this.length)
            {
                this.length = this.seek;
            }
        }

        private void WriteBigEndian(ulong value, int size)
        {
            byte[] bs = new byte[size];
            for (int i = size - 1; i >= 0; --i)
            {
                bs[i] = (byte)value;
                value >>= 8;
            }
            this.WriteBytes(bs, 0, size);
        }

        public void WriteInt8(int value) { this.WriteBigEndian((ulong)value, 1); }
        public void WriteUint8(uint value) { this.WriteBigEndian(value, 1); }
        public void WriteInt16(int value) { this.WriteBigEndian((ulong)value, 2); }
        public void WriteUint16(uint value) { this.WriteBigEndian(value, 2); }
        public void WriteInt32(int value) { this.WriteBigEndian((ulong)value, 4); }
        public void WriteUint32(uint value) { this.WriteBigEndian(value, 4); }
        public void WriteInt64(long value) { this.WriteBigEndian((ulong)value, 8); }
        public void WriteUint64(ulong value) { this.WriteBigEndian(value, 8); }

        public void WriteBool(bool value)
        {
            this.WriteInt8(value ? 1 : 0);
        }

        public void WriteFloat(float value)
        {
            this.WriteInt32(BitConverter.SingleToInt32Bits(value));
        }

        public void WriteDouble(double value)
        {
            this.WriteInt64(BitConverter.DoubleToInt64Bits(value));
        }

        /// <summary>
        /// Written as a double, as PacketReader.ReadDecimal reads it.
        /// </summary>
        public void WriteDecimal(decimal value)
        {
            this.WriteDouble((double)value);
        }

        public void WriteFixedFloat(Float value)
        {
            this.WriteInt64(value.internal_value);
        }

        public void WriteVarLenInt32(int value)
        {
            this.WriteVarLenUint32((uint)value);
        }

        public void WriteVarLenUint32(uint value)
        {
            this.WriteVarLenUint64(value);
        }

        public void WriteVarLenInt64(long value)
        {
            this.WriteVarLenUint64((ulong)value);
        }

        /// <summary>
        /// Seven bits a byte, lowest first; a set top bit means more bytes follow.
        /// </summary>
        public void WriteVarLenUint64(ulong value)
        {
            while (value >= 0x80)
            {
                this.WriteUint8((uint)(value & 0x7F) | 0x80);
                value >>= 7;
            }
            this.WriteUint8((uint)value);
        }

        /// <summary>
        /// Writes the length with writeLen, then the bytes, or the null/empty marker for length 0.
        /// A length above max throws, since the reader could not read it back.
        /// </summary>
        private void WriteLenData(byte[] bs, int offset, int len, uint max, Action<uint> writeLen)
        {
            if (bs != null && (uint)len > max)
            {
                throw new Exception("Length " + len + " is over " + max + ".");
            }
            writeLen(bs == null ? 0 : (uint)len);
            if (bs == null || len == 0)
            {
                this.WriteBool(bs != null);
                return;
            }
            this.WriteBytes(bs, offset, len);
        }

        private void WriteLenString(string value, uint max, Action<uint> writeLen)
        {
            byte[] bs = value == null ? null : Encoding.UTF8.GetBytes(value);
            this.WriteLenData(bs, 0, bs == null ? 0 : bs.Length, max, writeLen);
        }

        public void WriteString(string value)
        {
            this.WriteLenString(value, byte.MaxValue, this.WriteUint8);
        }

        public void WriteString2(string value)
        {
            this.WriteLenString(value, ushort.MaxValue, this.WriteUint16);
        }

        public void WriteVarLenString(string value)
        {
            this.WriteLenString(value, uint.MaxValue, this.WriteVarLenUint32);
        }

        public void WriteBuffer2(byte[] bs)
        {
            this.WriteBuffer2(bs, 0, bs == null ? 0 : bs.Length);
        }

        public void WriteBuffer2(byte[] bs, int offset, int len)
        {
            this.WriteLenData(bs, offset, len, ushort.MaxValue, this.WriteUint16);
        }
    }
}
