/*
 * Round-trip tests for the byte compressors: each method packs a slice of a larger buffer and must
 * unpack to the same bytes. LzmaTool is also tried on files, on empty input and on truncated
 * input.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Swift;
using Swift.Lib;
using Xunit;

namespace Tests
{
    public class CompressionTests
    {
        /// <summary>
        /// The digits 0 to 2999 joined by commas make 13,889 repetitive ASCII bytes, enough for the
        /// size checks below to expect real shrinkage.
        /// </summary>
        private static readonly byte[] Data = Encoding.UTF8.GetBytes(string.Join(",", Enumerable.Range(0, 3000)));

        [Fact]
        public void CompressUtilRoundTrips()
        {
            // Two leading bytes come before the payload, so each compressor must honour the offset
            // 2 and the length it is given rather than read the whole array.
            byte[] framed = new byte[] { 9, 9 }.Concat(Data).ToArray();
            byte[] gz = CompressUtil.GZipCompress(framed, 2, Data.Length);
            Assert.Equal(Data, CompressUtil.GZipDecompress(gz, 0, gz.Length));
            byte[] df = CompressUtil.DeflateCompress(framed, 2, Data.Length);
            Assert.Equal(Data, CompressUtil.DeflateDecompress(df, 0, df.Length));
            byte[] sz = CompressUtil.SharpZipCompress(framed, 2, Data.Length);
            Assert.True(sz.Length < Data.Length);
            // One byte of padding makes SharpZipDecompress start at offset 1 and read exactly
            // sz.Length bytes.
            byte[] padded = new byte[] { 7 }.Concat(sz).ToArray();
            Assert.Equal(Data, CompressUtil.SharpZipDecompress(padded, 1, sz.Length));
        }

        [Fact]
        public void LzmaToolRoundTripsBytes()
        {
            byte[] packed = LzmaTool.CompressBytes(Data);
            Assert.True(packed.Length < Data.Length);
            Assert.Equal(Data, LzmaTool.UncompressBytes(packed));
            // With the last argument set to 3, the result holds three bytes ahead of the data, so
            // skipping them gives back the payload.
            byte[] withHead = LzmaTool.UncompressBytes(packed, 0, packed.Length, 3);
            Assert.Equal(Data, withHead.Skip(3).ToArray());
            Assert.Empty(LzmaTool.UncompressBytes(LzmaTool.CompressBytes(new byte[0])));
            // A packed stream cut to ten bytes yields null rather than throwing.
            Assert.Null(LzmaTool.UncompressBytes(packed.Take(10).ToArray()));
        }

        [Fact]
        public void LzmaToolRoundTripsFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lzma-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string src = Path.Combine(dir, "a.txt"), packed = Path.Combine(dir, "a.lzma"), back = Path.Combine(dir, "b.txt");
                File.WriteAllBytes(src, Data);
                Assert.True(LzmaTool.SafeCompressFile(src, packed));
                Assert.True(LzmaTool.SafeUncompressFile(packed, back));
                Assert.Equal(Data, File.ReadAllBytes(back));
                // A source file that does not exist makes UncompressFile return false.
                Assert.False(LzmaTool.UncompressFile(Path.Combine(dir, "missing"), back));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
