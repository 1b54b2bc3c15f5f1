/*
 * Wi-Fi printing contract: raw bytes, one bitmap or a bitmap list, each with a veloCity argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace _belleno.Interface
{
    public interface IWifiPrinter
    {
        Task<bool> Print(byte[] b, int veloCity);
        Task<bool> Print(SkiaSharp.SKBitmap b, int veloCity);
        Task<bool> Print(List<SkiaSharp.SKBitmap> b, int veloCity);
    }
}
