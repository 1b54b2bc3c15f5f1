/*
 * Resolves the platform IVibrate through DependencyService and has it vibrate the device.
 */
namespace _belleno.Common
{
    public static class Vibrate
    {
        public static void VibrateDevice()
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IVibrate>().VibrateDevice();
        }
    }
}
