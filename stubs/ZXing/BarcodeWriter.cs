// Stand-in for the ZXing build for Unity (zxing.unity.dll): its non-generic ZXing.BarcodeWriter,
// whose Write gives the code's pixels as Color32. The ZXing.Net package does the encoding.
using UnityEngine;
using ZXing.Rendering;

namespace ZXing
{
    /// <summary>
    /// A barcode writer whose Write(string) gives Color32 pixels, row 0 at the bottom as
    /// Texture2D.SetPixels32 takes them.
    /// </summary>
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }
    }
}
