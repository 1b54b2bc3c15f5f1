/*
 * Registers an Android IStatusBarColor implementation with the Xamarin.Forms dependency service;
 * calling Set has no effect.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

[assembly: Xamarin.Forms.Dependency(typeof(_belleno.Droid.StatusBarColor))]

namespace _belleno.Droid {
    public class StatusBarColor : _belleno.Interface.IStatusBarColor
    {
        public void Set()
        {
        }
    }
}
