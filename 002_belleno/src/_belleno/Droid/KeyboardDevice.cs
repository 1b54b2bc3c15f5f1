using _belleno.Interface;
using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
namespace _belleno.Droid
{
    /// <summary>
    /// Both hooks are empty, so calling them has no effect.
    /// </summary>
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
