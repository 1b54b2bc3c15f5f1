using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using _belleno.Interface;
using _belleno.Model.Global;
using Android.Bluetooth;
using Java.Util;
using SkiaSharp;

[assembly: Xamarin.Forms.Dependency(typeof(_belleno.Droid.BluetoothPrinter))]

namespace _belleno.Droid
{
    /// <summary>
    /// The paired Bluetooth printers, and the print jobs as ESC/POS bytes sent to the printer chosen on the
    /// Printers screen (ParametersMobile.AddressImpressoraBluetooth). A failed print returns false.
    /// </summary>
    public class BluetoothPrinter : IBluetoothPrinter
    {
        // Serial Port Profile, the service a Bluetooth thermal printer offers.
        private static readonly UUID SerialPort = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");

        /// <summary>
        /// Throws when Bluetooth is off or missing; the Printers screen shows that as a Bluetooth problem.
        /// </summary>
        public Task<ObservableCollection<BluetoothDeviceViewModel>> ListDevices()
        {
            var adapter = BluetoothAdapter.DefaultAdapter;
            if (adapter == null || !adapter.IsEnabled)
                throw new InvalidOperationException("Bluetooth desligado");

            var address = Session.ParametersMobile?.AddressImpressoraBluetooth;
            return Task.FromResult(new ObservableCollection<BluetoothDeviceViewModel>(adapter.BondedDevices.Select(device =>
                new BluetoothDeviceViewModel { Name = device.Name, Address = device.Address, IsSelected = device.Address == address })));
        }

        public Task<bool> Print(byte[] b, int veloCity) => Send(new[] { b }, veloCity);

        public Task<bool> Print(SKBitmap b, int veloCity) => Send(new[] { Raster(b) }, veloCity);

        public Task<bool> Print(List<SKBitmap> b, int veloCity) => Send(b.Select(Raster), veloCity);

        /// <summary>
        /// Luminance copy of the bitmap on a white background (transparent parts print as paper).
        /// </summary>
        public SKBitmap GrayScale(SKBitmap b)
        {
            var gray = new SKBitmap(b.Width, b.Height);
            using (var canvas = new SKCanvas(gray))
            using (var paint = new SKPaint
            {
                ColorFilter = SKColorFilter.CreateColorMatrix(new float[]
                {
                    0.299f, 0.587f, 0.114f, 0, 0,
                    0.299f, 0.587f, 0.114f, 0, 0,
                    0.299f, 0.587f, 0.114f, 0, 0,
                    0, 0, 0, 1, 0
                })
            })
            {
                canvas.Clear(SKColors.White);
                canvas.DrawBitmap(b, 0, 0, paint);
            }
            return gray;
        }

        /// <summary>
        /// One connection per job; veloCity is the number of bytes written at a time, so a slow printer's
        /// buffer keeps up.
        /// </summary>
        private async Task<bool> Send(IEnumerable<byte[]> jobs, int veloCity)
        {
            var address = Session.ParametersMobile?.AddressImpressoraBluetooth;
            var device = BluetoothAdapter.DefaultAdapter?.BondedDevices.FirstOrDefault(ew => ew.Address == address);
            if (device == null)
                return false;

            var socket = device.CreateRfcommSocketToServiceRecord(SerialPort);
            try
            {
                await socket.ConnectAsync();
                foreach (var bytes in jobs)
                {
                    for (int offset = 0; offset < bytes.Length; offset += veloCity)
                    {
                        await socket.OutputStream.WriteAsync(bytes, offset, Math.Min(veloCity, bytes.Length - offset));
                        await socket.OutputStream.FlushAsync();
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                socket.Close();
            }
        }

        /// <summary>
        /// ESC @ (reset), the bitmap as a GS v 0 raster image at its own width (8 dots a byte, the first dot in
        /// the high bit, a dot for each dark pixel), then ESC d 3 to feed it past the tear bar.
        /// </summary>
        private byte[] Raster(SKBitmap bitmap)
        {
            var gray = GrayScale(bitmap);
            int width = gray.Width, height = gray.Height, rowBytes = (width + 7) / 8;
            var pixels = gray.Pixels;

            var data = new byte[2 + 8 + rowBytes * height + 3];
            new byte[] { 0x1B, 0x40, 0x1D, 0x76, 0x30, 0x00, (byte)(rowBytes % 256), (byte)(rowBytes / 256), (byte)(height % 256), (byte)(height / 256) }.CopyTo(data, 0);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (pixels[y * width + x].Red < 128)
                        data[10 + y * rowBytes + x / 8] |= (byte)(0x80 >> (x % 8));
            new byte[] { 0x1B, 0x64, 0x03 }.CopyTo(data, data.Length - 3);
            return data;
        }
    }
}
