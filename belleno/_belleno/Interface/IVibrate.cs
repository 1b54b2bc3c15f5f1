/*
 * Declares one parameterless call that vibrates the device.
 */
namespace _belleno.Interface
{
    public interface IVibrate
    {
        void VibrateDevice();
    }
}
