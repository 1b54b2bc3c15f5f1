/*
 * Static entry points that resolve the platform's IBarcode implementation through the
 * Xamarin.Forms DependencyService on each call and return the rendered code as a SkiaSharp bitmap,
 * in ITF-25, Code 128 or QR form.
 */
using _belleno.Interface;
using SkiaSharp;
using Xamarin.Forms;

namespace _belleno.ManagmentBankSlip
{
    public static class GenerateBarcode
    {
        public static SKBitmap GenerateITF25(string Barcode)
        {
            return DependencyService.Get<IBarcode>().GenerateITF25(Barcode);
        }

        public static SKBitmap Generate128(string Barcode)
        {
            return DependencyService.Get<IBarcode>().Generate128(Barcode);
        }

        public static SKBitmap GenerateQrCode(string Barcode)
        {
            return DependencyService.Get<IBarcode>().GenerateQrCode(Barcode);
        }
    }
}
