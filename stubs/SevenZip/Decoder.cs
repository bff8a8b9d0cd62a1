// A stand-in for the LZMA SDK's SevenZip.Compression.LZMA.Decoder; SharpCompress's LZMA Decoder does the decoding.
using System.IO;

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// Decodes outSize bytes; progress is not reported.
    /// </summary>
    public class Decoder
    {
        private readonly SharpCompress.Compressors.LZMA.Decoder decoder = new SharpCompress.Compressors.LZMA.Decoder();

        public void SetDecoderProperties(byte[] properties)
        {
            this.decoder.SetDecoderProperties(properties);
        }

        /// <summary>
        /// An outSize of 0 writes nothing, where SharpCompress would report a data error.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (outSize == 0)
                return;
            this.decoder.Code(inStream, outStream, inSize, outSize, null);
        }
    }
}
