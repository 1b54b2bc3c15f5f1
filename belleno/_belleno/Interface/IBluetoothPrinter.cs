/*
 * Contract for Bluetooth printing: list devices as an observable collection, then print raw bytes,
 * one bitmap or a bitmap list, each with a veloCity argument, plus a bitmap grayscale call.
 */
using _belleno.Model.Global;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace _belleno.Interface
{
    public interface IBluetoothPrinter
    {
        Task<ObservableCollection<BluetoothDeviceViewModel>> ListDevices();
        Task<bool> Print(byte[] b, int veloCity);
        Task<bool> Print(SkiaSharp.SKBitmap b, int veloCity);
        Task<bool> Print(List<SkiaSharp.SKBitmap> b, int veloCity);
        SkiaSharp.SKBitmap GrayScale(SkiaSharp.SKBitmap b);
    }
}
