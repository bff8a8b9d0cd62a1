/*
 * Reads binary values from a byte array through a shared offset cursor. Each call reads at offset
 * and advances it by the bytes consumed, so successive calls walk a record field by field. Numbers
 * go through BitConverter and so follow the machine's byte order; vectors, matrices and
 * quaternions are built from consecutive floats.
 */
using System;
using UnityEngine;
using Swift;

namespace TalteBex
{
    /// <summary>
    /// 处理从bytes文件中读取数据
    /// </summary>
    public static class BytesUtil
    {
        /// <summary>
        /// Reads four bytes; e.g. offset 8 yields the float at bytes 8 to 11 and leaves offset at
        /// 12.
        /// </summary>
        public static float ReadFloat(byte [] bytes, ref int offset)
        {
            float val = BitConverter.ToSingle(bytes, offset);
            offset += sizeof(float);
            return val;
        }

        public static byte ReadByte(byte [] bytes, ref int offset)
        {
            return bytes[offset++];
        }

        public static Int16 ReadInt16(byte [] bytes, ref int offset)
        {
            short val = BitConverter.ToInt16(bytes, offset);
            offset += sizeof(Int16);
            return val;
        }

        public static Int32 ReadInt32(byte [] bytes, ref int offset)
		{
            int val = BitConverter.ToInt32(bytes, offset);
			offset += sizeof(Int32);
			return val;
		}

        public static Int64 ReadInt64(byte [] bytes, ref int offset)
        {
            long val = BitConverter.ToInt64(bytes, offset);
            offset += sizeof(Int64);
            return val;
        }

        /// <summary>
        /// Advances by sizeof(Int64), which equals the 8 bytes of a double.
        /// </summary>
        public static double ReadDouble(byte [] bytes, ref int offset)
        {
            double val = BitConverter.ToDouble(bytes, offset);
            offset += sizeof(Int64);
            return val;
        }

		/// <summary>
		/// Consumes 12 bytes as x, y and z.
		/// </summary>
		public static Vector3 ReadVector3(byte [] bytes, ref int offset)
		{
			Vector3 val = Vector3.zero;
			val.x = ReadFloat(bytes, ref offset);
			val.y = ReadFloat(bytes, ref offset);
			val.z = ReadFloat(bytes, ref offset);
			return val;
		}

        public static Vector4 ReadVector4(byte [] bytes, ref int offset)
		{
			Vector4 val = Vector4.zero;
			val.x = ReadFloat(bytes, ref offset);
			val.y = ReadFloat(bytes, ref offset);
			val.z = ReadFloat(bytes, ref offset);
            val.w = ReadFloat(bytes, ref offset);
			return val;
		}

        /// <summary>
        /// Consumes 64 bytes as four Vector4s; with colMajor each group of four floats fills a
        /// column, otherwise a row.
        /// </summary>
        public static Matrix4x4 ReadMatrix(byte [] bytes, ref int offset, bool colMajor = true)
        {
            Vector4 v0 = ReadVector4(bytes, ref offset);
            Vector4 v1 = ReadVector4(bytes, ref offset);
            Vector4 v2 = ReadVector4(bytes, ref offset);
            Vector4 v3 = ReadVector4(bytes, ref offset);
            Matrix4x4 val = Matrix4x4.identity;
            if (colMajor)
            {
                val.SetColumn(0, v0);
                val.SetColumn(1, v1);
                val.SetColumn(2, v2);
                val.SetColumn(3, v3);
            }
            else
            {
                val.SetRow(0, v0);
                val.SetRow(1, v1);
                val.SetRow(2, v2);
                val.SetRow(3, v3);
            }
            
			return val;
        }

        /// <summary>
        /// Consumes 16 bytes; postOrder true expects x, y, z, w, while false expects w first.
        /// </summary>
        public static Quaternion ReadQuaternion(byte [] bytes, ref int offset, bool postOrder = true)
        {
            Quaternion val = Quaternion.identity;
            if (postOrder == false)
                val.w = ReadFloat(bytes, ref offset);

            val.x = ReadFloat(bytes, ref offset);
			val.y = ReadFloat(bytes, ref offset);
			val.z = ReadFloat(bytes, ref offset);
            if (postOrder == true)
                val.w = ReadFloat(bytes, ref offset);
			return val;
        }

		/// <summary>
		/// Returns a new array without the first three bytes when they match the checked marker;
		/// null, shorter or unmatched input comes back as the same array.
		/// </summary>
		public static byte[] EscapeBom(string fileName, byte[] bs)
		{
			const int BOM_SIZE = 3;
			if (bs != null && bs.Length >= BOM_SIZE)
			{
				if (239 == bs[0] && 187 == bs[1] && 191 == bs[2])
				{
					byte[] recvBuf = new byte[bs.Length - BOM_SIZE];
					Buffer.BlockCopy (bs, BOM_SIZE, recvBuf, 0, bs.Length - BOM_SIZE);
					return recvBuf;
				}
			}
			return bs;
		}

    }
}
