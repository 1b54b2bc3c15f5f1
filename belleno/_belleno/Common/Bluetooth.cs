/*
 * Gives shared code one static entry point for Bluetooth printing: each method fetches the
 * platform's registered IBluetoothPrinter through Xamarin.Forms DependencyService, hands its
 * arguments straight over and returns that result. No state is kept between calls, so the methods
 * need no set-up and can be called in any order.
 */
using _belleno.Interface;
using _belleno.Model.Global;
using SkiaSharp;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Common {
    public static class Bluetooth {
        public static async Task<ObservableCollection<BluetoothDeviceViewModel>> ListDevices() {
            return await DependencyService.Get<IBluetoothPrinter>().ListDevices();
        }

        /// <summary>
        /// Raw bytes, one bitmap or a list of bitmaps each go to the matching printer overload, and
        /// the bool is whatever that implementation reports.
        /// </summary>
        public static async Task<bool> Print(byte[] bytes, int velocity) {
            return await DependencyService.Get<IBluetoothPrinter>().Print(bytes, velocity);
        }

        public static async Task<bool> Print(SKBitmap bitmap, int velocity) {
            return await DependencyService.Get<IBluetoothPrinter>().Print(bitmap, velocity);
        }

        /// <summary>
        /// The bank slips call this without a velocity; they take the slip's 256 (PrintTests.PrintBankSlip).
        /// </summary>
        public static async Task<bool> Print(List<SKBitmap> listBitmap, int velocity = 256) {
            return await DependencyService.Get<IBluetoothPrinter>().Print(listBitmap, velocity);
        }

        public static SKBitmap GrayScale(SKBitmap bitmap) {
            return DependencyService.Get<IBluetoothPrinter>().GrayScale(bitmap);
        }
    }
}
