/*
 * Declares one parameterless call that sets the status bar color.
 */
namespace _belleno.Interface
{
    public interface IStatusBarColor
    {
        void Set();
    }
}
