/*
 * Declares three barcode generators, each turning a text value into a SkiaSharp bitmap.
 */
namespace _belleno.Interface
{
    public interface IBarcode
    {
        SkiaSharp.SKBitmap GenerateITF25(string Barcode);
        SkiaSharp.SKBitmap Generate128(string Barcode);
        SkiaSharp.SKBitmap GenerateQrCode(string Barcode);
    }

   
}
