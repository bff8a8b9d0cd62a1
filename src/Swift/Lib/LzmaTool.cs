/*
 * Compresses and decompresses byte arrays and files with the LZMA Encoder and Decoder, using a
 * self-describing layout: five coder property bytes, an eight-byte original length, then the
 * compressed stream. The file methods read the whole source into memory and call the byte methods.
 * The Safe variants wrap the file methods so the destination is only replaced after a complete
 * temporary file exists. The decompress overloads differ in whether they decode a slice or a whole
 * array and in whether they reserve leading space in the result.
 */
using SevenZip.Compression.LZMA;
using System;
using System.IO;

namespace Swift.Lib
{
    public static class LzmaTool
    {
        /// <summary>
        /// (安全)压缩文件，压缩前后的文件名不能相同
        /// </summary>
        /// <param name="srcFile">待压缩的文件名</param>
        /// <param name="dstFile">压缩后的文件名</param>
        /// <returns></returns>
        public static bool SafeCompressFile(string srcFile, string dstFile)
        {
            // Output first goes to dstFile with ".tmp" appended; dstFile is deleted and replaced
            // only after compression succeeds, so a failed run leaves any earlier dstFile in
            // place.
            string tmpFile = dstFile + ".tmp";

            if (!CompressFile(srcFile, tmpFile))
                return false;

            if (File.Exists(dstFile))
                File.Delete(dstFile);

            File.Move(tmpFile, dstFile);
            return true;
        }

        /// <summary>
        /// (安全)解压文件，解压前后的文件名不能相同
        /// </summary>
        /// <param name="srcFile">待解压缩的文件名</param>
        /// <param name="dstFile">解压后的文件名</param>
        /// <returns></returns>
        public static bool SafeUncompressFile(string srcFile, string dstFile)
        {
            string tmpFile = dstFile + ".tmp";

            // Uses the same temporary-file scheme as SafeCompressFile.
            if (!UncompressFile(srcFile, tmpFile))
                return false;

            if (File.Exists(dstFile))
                File.Delete(dstFile);

            File.Move(tmpFile, dstFile);
            return true;
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="srcFile">待压缩的文件名</param>
        /// <param name="dstFile">压缩后的文件名</param>
        /// <returns></returns>
        public static bool CompressFile(string srcFile, string dstFile)
        {
            if (!File.Exists(srcFile))
                return false;

            // The whole file is read into one array with a single Read call, and a short read
            // returns false rather than compressing partial data.
            FileStream srcStream = new FileStream(srcFile, FileMode.Open, FileAccess.Read);

            byte[] srcBytes = new byte[srcStream.Length];
            if (srcStream.Read(srcBytes, 0, (int)srcStream.Length) != srcStream.Length)
            {
                srcStream.Close();
                return false;
            }

            // FileMode.Create truncates any existing dstFile.
            Stream dstStream = new FileStream(dstFile, FileMode.Create, FileAccess.Write);
            byte[] dstBytes = CompressBytes(srcBytes);
            dstStream.Write(dstBytes, 0, dstBytes.Length);
            dstStream.Flush();
            srcStream.Close();
            dstStream.Close();
            return true;
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="srcFile">待解压缩的文件名</param>
        /// <param name="dstFile">解压后的文件名</param>
        /// <returns></returns>
        public static bool UncompressFile(string srcFile, string dstFile)
        {
            if (!File.Exists(srcFile))
                return false;

            FileStream srcStream = new FileStream(srcFile, FileMode.Open, FileAccess.Read);

            byte[] srcBytes = new byte[srcStream.Length];
            if (srcStream.Read(srcBytes, 0, (int)srcStream.Length) != srcStream.Length)
            {
                srcStream.Close();
                return false;
            }

            Stream dstStream = new FileStream(dstFile, FileMode.Create, FileAccess.Write);
            byte[] dstBytes = UncompressBytes(srcBytes);
            // dstStream was opened before decoding, so it is closed on this failure path as well.
            if (dstBytes == null)
            {
                srcStream.Close();
                dstStream.Close();
                return false;
            }
            dstStream.Write(dstBytes, 0, dstBytes.Length);
            dstStream.Flush();
            srcStream.Close();
            dstStream.Close();
            return true;
        }


        /// <summary>
        /// Sizes of the header fields that precede the compressed data, so the smallest valid input
        /// is 5 + 8 = 13 bytes.
        /// </summary>
        public static int PropertyBytes = 5;//属性
        public static int StreamSizeBytes = 8;//原流长度

        /// <summary>
        /// 压缩
        /// </summary>
        /// <param name="srcBytes">待压缩的数据</param>
        /// <returns></returns>
        public static byte[] CompressBytes(byte[] srcBytes)
        {
            if (srcBytes == null)
                return null;

            Encoder encoder = new Encoder();
            MemoryStream srcStream = new MemoryStream(srcBytes);
            MemoryStream dstStream = new MemoryStream();

            encoder.WriteCoderProperties(dstStream);            				// 写 压缩算法属性
            // The length is written with BitConverter, so its byte order is the platform's; the
            // decoders read it back with BitConverter too.
            dstStream.Write(BitConverter.GetBytes(srcStream.Length), 0, StreamSizeBytes);	// 写 源数据的大小	
            try
            {
                // Any encoder exception yields null rather than a partial result.
                encoder.Code(srcStream, dstStream, srcStream.Length, -1, null);	// 写 编码后的数据
            }
            catch (Exception)
            {
                return null;
            }
            srcStream.Close();
            return dstStream.ToArray();
        }

        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="srcBytes">待解压的数据</param>
        /// <param name="offset">解压数据在 srcBytes 中的偏移量</param>
        /// <param name="count">长度</param>
        /// <returns></returns>
        public static byte[] UncompressBytes(byte[] srcBytes, int offset, int count, int destHeadLen = 0)
        {
            // Rejects null input, negative or out-of-range slices, and slices too short for the
            // 13-byte header.
            if (null == srcBytes || offset < 0 || count < 0 || srcBytes.Length < offset + count || count < PropertyBytes + StreamSizeBytes)
                return null;

            Decoder decoder = new Decoder();
            using (MemoryStream srcStream = new MemoryStream(srcBytes, offset, count))
            {
                // 头部有 属性，源文件大小，原始文件数据
                // 读取头部的 属性值
                byte[] prop = new byte[5];
                srcStream.Read(prop, 0, 5);

                // 读取头部的 源文件大小
                byte[] sizeBytes = new byte[StreamSizeBytes];
                srcStream.Read(sizeBytes, 0, StreamSizeBytes);
                long fileSize = BitConverter.ToInt64(sizeBytes, 0);
                // destHeadLen is extra space reserved at the front of the result, and this check
                // keeps destHeadLen plus fileSize within int range for the array size.
                if (destHeadLen < 0 || fileSize < 0 || fileSize > int.MaxValue - destHeadLen)
                    return null;

                // For example, destHeadLen 4 with a stored size of 100 gives a 104-byte array,
                // with decoded data at indexes 4 to 103 and the first four bytes left zero for the
                // caller.
                byte[] destBytes = new byte[destHeadLen + fileSize];
                // A fixed, writable MemoryStream over that region cannot grow, so the decoder can
                // write at most fileSize bytes; writing more surfaces as an exception and returns
                // null.
                using (MemoryStream dstStream = new MemoryStream(destBytes, destHeadLen, (int)fileSize, true))
                {
                    try
                    {
                        decoder.SetDecoderProperties(prop);
                        decoder.Code(srcStream, dstStream, srcStream.Length, fileSize, null);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }

                return destBytes;
            }
        }

        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="srcBytes">待解压的数据</param>
        /// <param name="offset">解压数据在 srcBytes 中的偏移量</param>
        /// <param name="count">长度</param>
        /// <returns></returns>
        public static byte[] UncompressBytes(byte[] srcBytes, int offset, int count)
        {
            // A call with exactly three arguments binds to this overload, not to the one with the
            // optional destHeadLen, under C# overload resolution.
            if (null == srcBytes || offset < 0 || count < 0 || srcBytes.Length < offset + count || count < PropertyBytes + StreamSizeBytes)
                return null;

            Decoder decoder = new Decoder();
            MemoryStream srcStream = new MemoryStream(srcBytes, offset, count);
            // The output stream grows as needed, and unlike the overload above, the stored size is
            // not range-checked before decoding.
            MemoryStream dstStream = new MemoryStream();

            // 头部有 属性，源文件大小，原始文件数据
            // 读取头部的 属性值
            byte[] prop = new byte[5];
            srcStream.Read(prop, 0, 5);

            // 读取头部的 源文件大小
            byte[] sizeBytes = new byte[StreamSizeBytes];
            srcStream.Read(sizeBytes, 0, StreamSizeBytes);
            long fileSize = BitConverter.ToInt64(sizeBytes, 0);

            try
            {
                decoder.SetDecoderProperties(prop);
                decoder.Code(srcStream, dstStream, srcStream.Length, fileSize, null);
            }
            catch (Exception)
            {
                return null;
            }
            srcStream.Close();
            return dstStream.ToArray();
        }

        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="srcBytes">待解压的数据</param>
        /// <returns></returns>
        public static byte[] UncompressBytes(byte[] srcBytes)
        {
            // Decodes the whole array, which matches the slice overload with offset 0 and count
            // equal to srcBytes.Length.
            if (null == srcBytes || srcBytes.Length < PropertyBytes + StreamSizeBytes)
                return null;

            Decoder decoder = new Decoder();
            MemoryStream srcStream = new MemoryStream(srcBytes);
            MemoryStream dstStream = new MemoryStream();

            // 头部有 属性，源文件大小，原始文件数据
            // 读取头部的 属性值
            byte[] prop = new byte[5];
            srcStream.Read(prop, 0, 5);

            // 读取头部的 源文件大小
            byte[] sizeBytes = new byte[StreamSizeBytes];
            srcStream.Read(sizeBytes, 0, StreamSizeBytes);
            long fileSize = BitConverter.ToInt64(sizeBytes, 0);

            try
            {
                decoder.SetDecoderProperties(prop);
                decoder.Code(srcStream, dstStream, srcStream.Length, fileSize, null);
            }
            catch (Exception)
            {
                // Decoder exceptions, such as those from corrupt data or bad property bytes, yield
                // null.
                return null;
            }
            srcStream.Close();
            return dstStream.ToArray();
        }
    }
}
