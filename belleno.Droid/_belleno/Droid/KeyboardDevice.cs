/*
 * Supplies the Android IKeyboard implementation, which the assembly-level Dependency attribute
 * registers so shared Xamarin.Forms code can resolve it.
 */
using _belleno.Interface;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(_belleno.Droid.KeyboardDevice))]
namespace _belleno.Droid
{
    public class KeyboardDevice : IKeyboard
    {
      
        public void HideKeyboard()
        {
        }

        public async void ShowKeyboard()
        {
        }
    }
}
