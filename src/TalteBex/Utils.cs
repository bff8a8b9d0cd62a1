/*
 * Decompresses an asset bundle whose header does not carry the UnityRaw signature. ByteBuffer
 * walks a fixed byte array with one cursor, reading and writing zero-terminated UTF-8 strings and
 * big-endian 32-bit integers. UncompressAssetBundle reads the header fields in order and hands the
 * remaining bytes to LzmaTool. It then writes a UnityRaw header from the start of the decompressed
 * buffer and returns that buffer.
 */
using System.Collections.Generic;
using Swift.Lib;
using UnityEngine.Networking;
using System;
using Swift;

namespace TalteBex
{
    public static class Utils
    {
        private const string SIGNATURE_WEB = "UnityWeb";
        private const string SIGNATURE_RAW = "UnityRaw";

        /// <summary>
        /// Never grows: reading or writing past the end of the array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public class ByteBuffer
        {
            private int seek;
            private byte[] bytes;

            public ByteBuffer(byte[] bytes)
            {
                this.seek = 0;
                this.bytes = bytes;
            }

            public void WriteString(string str)
            {
                this.WriteBytes(System.Text.Encoding.UTF8.GetBytes(str));
                this.WriteByte(0);
            }

            /// <summary>
            /// Scans to the zero byte and leaves the cursor after it; e.g. "ab\0" read from 0 moves
            /// seek to 3 and decodes 2 bytes. A missing terminator runs off the end and throws.
            /// </summary>
            public string ReadString()
            {
                int start = this.seek;
                while (this.bytes[this.seek++] != 0);
                return System.Text.Encoding.UTF8.GetString(this.bytes, start, this.seek - start - 1);
            }

            /// <summary>
            /// Writes the most significant byte first, e.g. 258 becomes 00 00 01 02.
            /// </summary>
            public void WriteInt(int v)
            {
                this.bytes[this.seek++] = (byte)(v >> 24);
                this.bytes[this.seek++] = (byte)(v >> 16);
                this.bytes[this.seek++] = (byte)(v >> 8);
                this.bytes[this.seek++] = (byte)(v & 255);
            }

            public int ReadInt()
            {
                // The sbyte cast carries the sign from the top byte, e.g. FF FF FF FE reads as -2.
                return ((sbyte)this.bytes[this.seek++]) << 24
                       | (this.bytes[this.seek++] & 255) << 16
                       | (this.bytes[this.seek++] & 255) << 8
                       | (this.bytes[this.seek++] & 255);
            }

            public void WriteByte(byte v)
            {
                this.bytes[this.seek++] = v;
            }

            public byte ReadByte()
            {
                return this.bytes[this.seek++];
            }

            public void WriteBytes(byte[] bs)
            {
                Array.Copy(bs, 0, this.bytes, this.seek, bs.Length);
                this.seek += bs.Length;
            }

            public byte[] ReadBytes(int count)
            {
                byte[] bs = new byte[count];
                Array.Copy(this.bytes, this.seek, bs, 0, count);
                this.seek += count;
                return bs;
            }

            public int Seek { get { return this.seek; } }
            public int Length { get { return this.bytes.Length; } }
        }

        /// <summary>
        /// Returns null for null input and the same array for a UnityRaw bundle; otherwise it
        /// returns a new decompressed buffer, or throws if LzmaTool returns null.
        /// </summary>
        public static byte[] UncompressAssetBundle(byte[] src, string name)
        {
            if (src == null)
                return null;

            ByteBuffer abBuffer = new ByteBuffer(src);
            string sig = abBuffer.ReadString();
            if (sig == SIGNATURE_RAW)
            {
                LogManager.Instance.Debug("该AssetBundle({0})本身并没有压缩。", name);
                return src;
            }

            // The fields must be read in this order, because each read advances the shared cursor.
            List<int[]> segments = new List<int[]>();
            int versin = abBuffer.ReadInt();
            string abMainVersion = abBuffer.ReadString();
            string abResVersion = abBuffer.ReadString();
            int srcLen = abBuffer.ReadInt();
            int cmpLen = abBuffer.ReadInt();
            int pathCount = abBuffer.ReadInt();

            int segsCount = abBuffer.ReadInt();
            for (int i = 0; i < segsCount; ++ i)
            {
                segments.Add(new int[2] { abBuffer.ReadInt(), abBuffer.ReadInt() });
            }

            int cmpSize = abBuffer.ReadInt();

            // A size mismatch is only logged at debug level, and decompression still goes ahead.
            if (srcLen != cmpSize)
                LogManager.Instance.Debug("AssetBundle的文件长度有误。");
            int checksum = abBuffer.ReadInt();
            byte unknow = abBuffer.ReadByte();
            // Decompresses everything from the cursor, just past the header, to the end of src.
            byte[] uncmpBuf = LzmaTool.UncompressBytes(src, abBuffer.Seek, abBuffer.Length - abBuffer.Seek, cmpLen);

            if (uncmpBuf == null)
                throw new Exception(String.Format("该AssetBundle{0}无法解压。", name));

            // The new header is written from offset 0 of the decompressed buffer, with the
            // decompressed length in place of the original size fields.
            ByteBuffer newBuffer = new ByteBuffer(uncmpBuf);
            newBuffer.WriteString(SIGNATURE_RAW);
            newBuffer.WriteInt(versin);
            newBuffer.WriteString(abMainVersion);
            newBuffer.WriteString(abResVersion);
            newBuffer.WriteInt(uncmpBuf.Length);
            newBuffer.WriteInt(cmpLen);
            newBuffer.WriteInt(pathCount);

            newBuffer.WriteInt(segsCount);
            for (int i = 0; i < segsCount; ++ i)
            {
                newBuffer.WriteInt(segments[i][1]);
                newBuffer.WriteInt(segments[i][1]);
            }

            newBuffer.WriteInt(uncmpBuf.Length);
            newBuffer.WriteInt(checksum);
            newBuffer.WriteByte(unknow);
            return uncmpBuf;
        }
    }
}
