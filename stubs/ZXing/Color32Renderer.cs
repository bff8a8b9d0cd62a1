// Stand-in for the ZXing build for Unity (zxing.unity.dll): its renderer of a bit matrix to
// Color32 pixels, black on white.
using UnityEngine;
using ZXing.Common;

namespace ZXing.Rendering
{
    /// <summary>
    /// Renders a bit matrix as Color32 pixels; the matrix's top row becomes the last row, since a
    /// texture's row 0 is its bottom.
    /// </summary>
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        public Color32 Foreground = new Color32(0, 0, 0, 255);
        public Color32 Background = new Color32(255, 255, 255, 255);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
        {
            return Render(matrix, format, content, null);
        }

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var result = new Color32[matrix.Width * matrix.Height];
            int offset = matrix.Height - 1;
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    result[matrix.Width * (offset - y) + x] = matrix[x, y] ? Foreground : Background;
                }
            }
            return result;
        }
    }
}
