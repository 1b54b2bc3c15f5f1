/*
 * Loads the invoice logo PNG embedded as a resource in this class's assembly and decodes it into a
 * SkiaSharp bitmap. The resource stream is disposed once decoding returns.
 */
using System.Reflection;
using SkiaSharp;

namespace _belleno.ManagmentFiscalInvoice
{
    public class LogoFiscalInvoice
    {
        public SKBitmap Load()
        {
            string nameImage = "_belleno.ManagmentFiscalInvoice.Logo.FiscalInvoice.png";
            Assembly assembly = this.GetType().GetTypeInfo().Assembly;
            using (var stream = assembly.GetManifestResourceStream(nameImage))
            {            
                return SKBitmap.Decode(stream);
            }
        }
    }
}
