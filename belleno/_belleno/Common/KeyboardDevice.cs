/*
 * Static helpers that resolve the platform IKeyboard through DependencyService and ask it to hide
 * or show the on-screen keyboard.
 */
namespace _belleno.Common
{
    public static class KeyboardDevice
    {
        public static void HideKeyboard()
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IKeyboard>().HideKeyboard();
        }

        public static void ShowKeyboard()
        {
            Xamarin.Forms.DependencyService.Get<_belleno.Interface.IKeyboard>().ShowKeyboard();
        }
    }
}
