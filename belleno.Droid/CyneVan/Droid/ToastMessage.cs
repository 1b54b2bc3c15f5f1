/*
 * Shows alert messages on Android as popup pages. Each Message overload can vibrate the device
 * first, then pushes a PopUpAlertDetail onto the Rg.Plugins.Popup navigation stack. The popup is
 * built either from one text wrapped in an AlertView or from a list of strings. The assembly
 * attribute registers the class with the Xamarin.Forms dependency service as its IMessage
 * implementation.
 */
using Android.Widget;
using Android.App;
using CyneVan.Droid;
using _belleno.Droid;
using _belleno.View.Administration;
using Xamarin.Forms;
using System;
using Rg.Plugins.Popup.Services;
using _belleno.Model.Global;

[assembly: Xamarin.Forms.Dependency(typeof(CyneVan.Droid.ToastMessage))]

namespace CyneVan.Droid
{
    public class ToastMessage : _belleno.Interface.IMessage
    {
        public async void Message(string text, bool vibrate, _belleno.Common.Enums.ETypeAlert type, int seconds, bool closeOthersPopUpAfter = false, bool closeOthersPopUpBefore = false)
        {
            if (vibrate)
            {
                Vibrate v = new Vibrate();
                v.VibrateDevice();
            }

           // The three false arguments are passed by position, and the two close flags are
           // forwarded so the popup decides which other popups to dismiss.
           await PopupNavigation.Instance.PushAsync(new PopUpAlertDetail(new AlertView { Description = text, TypeAlert = type }, false, false, false, closeOthersPopUpAfter, closeOthersPopUpBefore));
        }

        public async void Message(System.Collections.Generic.List<string> text, bool vibrate, _belleno.Common.Enums.ETypeAlert type, int seconds, bool closeOthersPopUp = false, bool closeOthersPopUpBefore = false)
        {
            if (vibrate)
            {
                Vibrate v = new Vibrate();
                v.VibrateDevice();
            }

            // The list goes to the PopUpAlertDetail constructor that takes strings directly, with
            // the close flags passed by name.
            await PopupNavigation.Instance.PushAsync(new PopUpAlertDetail(text, type, closeOthersPopUpAfter: closeOthersPopUp, closeOthersPopUpBefore: closeOthersPopUpBefore));
        }

        public async void Message(string text, bool vibrate, _belleno.Common.Enums.ETypeAlert type, int seconds)
        {
            if (vibrate)
            {
                Vibrate v = new Vibrate();
                v.VibrateDevice();
            }

            // Every popup option other than the text and alert type keeps the constructor's
            // default.
            await PopupNavigation.Instance.PushAsync(new PopUpAlertDetail(new AlertView { Description = text, TypeAlert = type }));
        }

    }
}
