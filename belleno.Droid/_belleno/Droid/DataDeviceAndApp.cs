/*
 * Registered as the Xamarin.Forms dependency for IDataDeviceAndApp, it reads the screen size and
 * app version from the Android application context on each call.
 */
using Android.App;
using _belleno.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(_belleno.Droid.DataDeviceAndApp))]

namespace _belleno.Droid
{
    /// <summary>
    /// The screen in device-independent units and the installed version of the app.
    /// </summary>
    public class DataDeviceAndApp : IDataDeviceAndApp
    {
        public Model.Global.DataDeviceAndApp GetDataDeviceAndApp()
        {
            var context = Application.Context;
            // Dividing pixels by Density gives device-independent units: 1080 pixels at density 3
            // is 360 wide.
            var metrics = context.Resources.DisplayMetrics;
            return new Model.Global.DataDeviceAndApp
            {
                screenWidth = metrics.WidthPixels / metrics.Density,
                screenHeight = metrics.HeightPixels / metrics.Density,
                appVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName
            };
        }
    }
}
