/*
 * Checks one Android runtime permission, picked by an EPermission value, and asks the user for it
 * through the current activity if the app does not hold it. The assembly attribute registers the
 * class with the Xamarin.Forms dependency service, so shared code reaches it through
 * ICheckPermission. Check returns once the request is sent and does not wait for the user's
 * answer.
 */
using static _belleno.Common.Enums;
using _belleno.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(_belleno.Droid.CheckPermission))]

namespace _belleno.Droid
{
   public class CheckPermission : ICheckPermission
   {

       public async void Check(EPermission permission)
       {

           var appContext = Android.App.Application.Context;
           // Requesting a permission needs an Activity to host the system dialog, so the Forms
           // context is cast to one.
           var activity = (Android.App.Activity)Xamarin.Forms.Forms.Context;

           switch (permission) {
               case EPermission.ReadExternalStorage:
                       if (appContext.CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted) {
                           // Every case sends a single permission with request code 0, so a
                           // results callback cannot tell the cases apart by that code.
                           activity.RequestPermissions(new string[] { Android.Manifest.Permission.ReadExternalStorage }, 0);
                       }
                 break;
               case EPermission.Camera:
                       if (appContext.CheckSelfPermission(Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted) {
                           activity.RequestPermissions(new string[] { Android.Manifest.Permission.Camera }, 0);
                       }
                 break;
               case                   EPermission.WriteExternalStorage:
                   if (appContext.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted) {
                       activity.RequestPermissions(new string[] { Android.Manifest.Permission.WriteExternalStorage }, 0);
                   }
                   break;
               case      EPermission.AccessNetworkState:
                   if (appContext.CheckSelfPermission(Android.Manifest.Permission.AccessNetworkState) != Android.Content.PM.Permission.Granted) {
                       activity.RequestPermissions(new string[] { Android.Manifest.Permission.AccessNetworkState }, 0);
                   }
                   break;
               // Nothing, and any value not listed, passes through with no check or request.
               case EPermission.Nothing:                  
                 break;
           }
       }
   }
}
