using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace _belleno.Droid {
    /// <summary>
    /// Set has an empty body, so calling it never changes the status bar.
    /// </summary>
    public class StatusBarColor : _belleno.Interface.IStatusBarColor
    {
        public void Set()
        {
        }
    }
}
