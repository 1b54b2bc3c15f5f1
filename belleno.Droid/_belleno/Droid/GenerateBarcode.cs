/*
 * Turns text into a SkiaSharp bitmap with ZXing's BarcodeWriter. Each method sets a format and
 * pixel size, encodes the text, converts the result to an SKImage and wraps it in an SKBitmap,
 * serving IBarcode through the dependency service.
 */
using _belleno.Interface;
using SkiaSharp;
using SkiaSharp.Views.Android;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;

[assembly: Xamarin.Forms.Dependency(typeof(_belleno.Droid.GenerateBarcode))]

namespace _belleno.Droid
{
   public class GenerateBarcode : IBarcode
   {
       public SKBitmap GenerateITF25(string codigoBarras)
       {
           // ITF encodes digits in pairs, so the input must be an even count of digits.
           // PureBarcode leaves out the printed text under the bars.
           var barcodeWriter = new BarcodeWriter { Format = BarcodeFormat.ITF, Options = new EncodingOptions() { Height = 100, Width = 900, PureBarcode = true } };
           return SKBitmap.FromImage(barcodeWriter.Write(codigoBarras).ToSKImage());
       }

       public SKBitmap Generate128(string codigoBarras)
       {
           // Code 128 accepts general text, drawn at 576 pixels wide.
           var barcodeWriter = new BarcodeWriter()
           {
               Format = BarcodeFormat.CODE_128,
               Options = new EncodingOptions() { Height = 100, Width = 576, PureBarcode = true }
           };
           return SKBitmap.FromImage(barcodeWriter.Write(codigoBarras).ToSKImage());
       }

       public SKBitmap GenerateQrCode(string codigoBarras)
       {
           var barcodeWriter = new BarcodeWriter()
           {
               Format = BarcodeFormat.QR_CODE,
               Options = new EncodingOptions() { Height = 250, Width = 250 }
           };
           return SKBitmap.FromImage(barcodeWriter.Write(codigoBarras).ToSKImage());
       }
   }
}
