// Stand-ins for ZXing.Mobile's BarcodeWriter (it really encodes, through ZXing.Net) and for
// SkiaSharp.Views.Android's bitmap conversion.
using SkiaSharp;

namespace ZXing.Mobile
{
    public class BarcodeWriter
    {
        public BarcodeFormat Format { get; set; }
        public ZXing.Common.EncodingOptions Options { get; set; }

        public Android.Graphics.Bitmap Write(string contents)
        {
            var matrix = new MultiFormatWriter().encode(contents, Format, Options?.Width ?? 0, Options?.Height ?? 0, Options?.Hints);
            var pixels = new int[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    pixels[y * matrix.Width + x] = matrix[x, y] ? unchecked((int)0xFF000000) : unchecked((int)0xFFFFFFFF);
            return new Android.Graphics.Bitmap(matrix.Width, matrix.Height, pixels);
        }
    }
}

namespace SkiaSharp.Views.Android
{
    public static class AndroidExtensions
    {
        public static SKImage ToSKImage(this global::Android.Graphics.Bitmap bitmap)
        {
            var info = new SKImageInfo(bitmap.Width, bitmap.Height, SKColorType.Bgra8888, SKAlphaType.Premul);
            var bytes = new byte[bitmap.Pixels.Length * 4];
            System.Buffer.BlockCopy(bitmap.Pixels, 0, bytes, 0, bytes.Length);
            return SKImage.FromPixelCopy(info, bytes);
        }
    }
}
