/*
 * Hosts the Xamarin.Forms app on Android and registers two platform services, store opening and
 * vibration, that shared code resolves through the assembly Dependency attributes. OnCreate sets
 * up the libraries before loading the App, and later permission results and back presses are
 * routed through Xamarin.Essentials and the popup plugin. A nested helper can watch the root
 * content view and shrink it to the area left visible, such as when the soft keyboard is shown.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using System.Runtime.ExceptionServices;
using _belleno;
using _belleno.Interface;
using Xamarin.Essentials;
using Vibration = Xamarin.Essentials.Vibration;
using Android.Content;
using ZXing.Mobile;
using ZXing.Common;
using Rg.Plugins.Popup;
using _belleno.Common;

[assembly: Xamarin.Forms.Dependency(typeof(_belleno.Droid.OpenGooglePlay))]
[assembly: Xamarin.Forms.Dependency(typeof(_belleno.Droid.Vibrate))]

namespace _belleno.Droid
{
    [Activity(Label = "belleNo", Icon = "@drawable/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]


    public class MainActivity : FormsAppCompatActivity
    {

        protected override void OnCreate(Bundle bundle)
        {
            // These must be assigned before base.OnCreate, which inflates the toolbar and tab
            // layouts.
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.ios_toolbar_layout;
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.ios_tablayout;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;

            // Essentials needs the activity before any of its APIs, such as permissions or
            // vibration, are used.
            Xamarin.Essentials.Platform.Init(this, bundle);

            base.OnCreate(bundle);
            Popup.Init(this);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            // Forms.Init must precede LoadApplication, since the App builds Forms pages.
            Xamarin.Forms.Forms.Init(this, bundle);            
            LoadApplication(new App());

            // Failures here are swallowed, so startup goes on even if the request throws; request
            // code 0 is passed to OnRequestPermissionsResult.
            try
            {
                base.RequestPermissions(new string[1]
                {
                    "android.permission.BLUETOOTH_PRIVILEGED"
                }, 0);
            }
            catch (System.Exception)
            {

            }

        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Forwarding lets pending Essentials permission requests complete with these results.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Fires for every thrown exception, including ones caught later, so all of them reach the
        /// console log.
        /// </summary>
        private void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            Console.Write(e.Exception);
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Console.Write(e.ExceptionObject);
        }

        public override void OnBackPressed()
        {
            // The popup plugin gets first use of the back press and receives base.OnBackPressed to
            // call otherwise.
            Popup.SendBackPressed(base.OnBackPressed);
        }


        public class AndroidBug5497WorkaroundForXamarinAndroid
        {
            Android.Views.View mChildOfContent;
            int usableHeightPrevious;
            FrameLayout.LayoutParams frameLayoutParams;

            /// <summary>
            /// The new instance is not stored, but the GlobalLayout handler captures it and so
            /// keeps it alive with the view.
            /// </summary>
            public static void assistActivity(Activity activity)
            {
                new AndroidBug5497WorkaroundForXamarinAndroid(activity);
            }

            private AndroidBug5497WorkaroundForXamarinAndroid(Activity activity)
            {

               
                FrameLayout content = (FrameLayout)activity.FindViewById(global::Android.Resource.Id.Content);
                mChildOfContent = content.GetChildAt(0);
                mChildOfContent.ViewTreeObserver.GlobalLayout += (sender, e) => {
                    possiblyResizeChildOfContent();
                };
                // These are the same layout parameters the view uses, so setting Height on them
                // resizes the view.
                frameLayoutParams = (FrameLayout.LayoutParams)mChildOfContent.LayoutParameters;
            }

            private void possiblyResizeChildOfContent()
            {
              
                int usableHeightSansKeyboard = computeUsableHeight();
                // Runs only when the visible height changes, which avoids a layout loop from
                // RequestLayout retriggering GlobalLayout.
                if (usableHeightSansKeyboard != usableHeightPrevious)
                {
                    int rootViewHeight = mChildOfContent.RootView.Height;
                    int heightDifference = rootViewHeight - usableHeightSansKeyboard;
                    // Works out to the usable height: root 1920 with usable 1200 gives difference
                    // 720 and height 1920 - 720 = 1200.
                    frameLayoutParams.Height = rootViewHeight - heightDifference;
                    mChildOfContent.RequestLayout();
                    usableHeightPrevious = usableHeightSansKeyboard;
                }
            }

            private int computeUsableHeight()
            {
                global::Android.Graphics.Rect r = new global::Android.Graphics.Rect();
                mChildOfContent.GetWindowVisibleDisplayFrame(r);
                // Before Lollipop the visible height is used; from Lollipop on, the frame's bottom
                // edge is used, which also counts the area above Top.
                if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                {
                    return (r.Bottom - r.Top);
                }
                return r.Bottom;
            }
        }

    }


    public class OpenGooglePlay : IOpenAppStore
    {
        public void OpenStore()
        {
            try
            {
                Context context = global::Android.App.Application.Context;
                Intent intent = new Intent("android.intent.action.VIEW", global::Android.Net.Uri.Parse(AppStore.STORE));
                // NewTask is needed because the activity is started from the application context
                // rather than an activity.
                intent.AddFlags(ActivityFlags.NewTask);
                context.StartActivity(intent);
            }
            catch (Exception)
            {
                // If no activity can open the store link, a vibration is the only feedback.
                Vibrate vibrate_new = new Vibrate();
                vibrate_new.VibrateDevice();
            }
        }
    }


    public class Vibrate : IVibrate
    {
        public void VibrateDevice()
        {
            // Only phones vibrate; other device types do nothing.
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                Vibration.Vibrate();
                var duration = TimeSpan.FromSeconds(0.5);
                Vibration.Vibrate(duration);
            }
        }
    }



}
