// A stand-in for the LZMA SDK's SevenZip.Compression.LZMA.Encoder; SharpCompress's LzmaStream does the encoding.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// Encodes with SharpCompress's default properties (1 MiB dictionary). Progress is not
    /// reported.
    /// </summary>
    public class Encoder
    {
        private readonly LzmaEncoderProperties properties = LzmaEncoderProperties.Default;

        /// <summary>
        /// Writes the 5 property bytes the decoder needs.
        /// </summary>
        public void WriteCoderProperties(Stream outStream)
        {
            byte[] props = new LzmaStream(this.properties, false, new MemoryStream()).Properties;
            outStream.Write(props, 0, props.Length);
        }

        /// <summary>
        /// Encodes inStream from its position to its end; inSize and outSize are not used.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (LzmaStream lzma = new LzmaStream(this.properties, false, outStream))
            {
                inStream.CopyTo(lzma);
            }
        }
    }
}
