/*
 * Compresses and decompresses byte ranges entirely in memory with three codecs: raw Deflate and
 * GZip from System.IO.Compression, and GZip from SharpZipLib. Each compress method writes the
 * slice data[offset..offset+len) through a compressing stream wrapped around a MemoryStream and
 * returns that stream's bytes. Each decompress method reads the slice through the matching
 * decompressing stream in fixed-size chunks and gathers the output in a second MemoryStream.
 * Output from one method is read back by its own counterpart; raw Deflate data carries no GZip
 * header.
 */
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.GZip;

namespace Swift
{
    public class CompressUtil
    {
        public static byte[] DeflateCompress(byte[] data, int offset, int len)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The compressor only writes its final block when disposed, so ToArray must come
                // after this using block closes; reading inside it would give truncated output.
                using (DeflateStream cmpStream = new DeflateStream(stream, CompressionMode.Compress))
                {
                    cmpStream.Write(data, offset, len);
                }
                return stream.ToArray();
            }
        }

        public static byte[] DeflateDecompress(byte[] data, int offset, int len)
        {
            // The stream is built over just the slice, so Position 0 here means data[offset], not
            // data[0].
            using (MemoryStream stream = new MemoryStream(data, offset, len))
            {
                stream.Position =0;
                using(DeflateStream decmpStream = new DeflateStream(stream, CompressionMode.Decompress))
                {
                    using (MemoryStream cache = new MemoryStream())
                    {
                        byte[] tempRead = new byte[1024];
                        int size = -1;
                        // Read returns 0 only once the compressed data is used up, so the loop
                        // gathers everything in pieces of at most 1024 bytes; for example 2500
                        // bytes of output could arrive as 1024, 1024 and 452.
                        while ((size = decmpStream.Read(tempRead, 0, tempRead.Length)) > 0)
                        {
                            cache.Write(tempRead, 0, size);
                        }
                        return cache.ToArray();
                    }
                }
            }
        }

        public static byte[] GZipCompress(byte[] data, int offset, int len)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (GZipStream cmpStream = new GZipStream(stream,CompressionMode.Compress))
                {
                    cmpStream.Write(data, offset, len);
                }
                return stream.ToArray();
            }
        }

        public static byte[] GZipDecompress(byte[] data, int offset, int len)
        {
            // This copies the slice into a growable stream, which leaves Position at len, so the
            // rewind on the next line is needed before reading.
            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(data, offset, len);
                stream.Position = 0;
                using (GZipStream decmpStream = new GZipStream(stream, CompressionMode.Decompress))
                {
                    using (MemoryStream cache = new MemoryStream())
                    {
                        byte[] tempRead = new byte[1024];
                        int size = -1;
                        while ((size = decmpStream.Read(tempRead, 0, tempRead.Length)) > 0)
                        {
                            cache.Write(tempRead, 0, size);
                        }
                        return cache.ToArray();
                    }
                }
            }
        }

        public static byte[] SharpZipCompress(byte[] data, int offset, int len)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // GZipOutputStream writes the GZip trailer when disposed, so ToArray is called
                // only after the using block.
                using (GZipOutputStream cmpStream = new GZipOutputStream(stream))
                {
                    cmpStream.Write(data, offset, len);
                }
                return stream.ToArray();
            }
        }

        public static byte[] SharpZipDecompress(byte[] data, int offset, int len)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(data, offset, len);
                stream.Position = 0;
                using (GZipInputStream decmpStream = new GZipInputStream(stream))
                {
                    using (MemoryStream cache = new MemoryStream())
                    {
                        // The smaller 64-byte buffer only means more Read calls; the collected
                        // output is the same.
                        byte[] tempRead = new byte[64];
                        int size = -1;
                        size = decmpStream.Read(tempRead, 0, tempRead.Length);
                        while (size > 0)
                        {
                            cache.Write(tempRead, 0, size);
                            size = decmpStream.Read(tempRead, 0, tempRead.Length);
                        }
                        decmpStream.Close();
                        return cache.ToArray();
                    }
                }
            }
        }
    }
}
