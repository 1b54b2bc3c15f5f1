/*
 * Shows the given plans in a list popup; tapping one clears the row selection, passes the plan to
 * any handler on the callback field, then closes the popup with animation. Cancel animates the
 * tapped control and closes without calling back.
 */
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using static _belleno.Common.Session;
using _belleno.Model.Administration.Resume;
using _belleno.Common;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using System;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectPlans : ViewBasePopUp
    {
        public EventHandler<PlansSignatureView> CallbackEventHandlerSelectPlansSignature;
        public PopUpSelectPlans(IEnumerable<PlansSignatureView> plans)
        {
            InitializeComponent ();
            // The popup is 25 units narrower than the screen.
            StacklayoutPopUp.WidthRequest = DataDeviceAndApp.screenWidth - 25;
            LW.ItemsSource = plans;
        }

        async void LW_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // A tapped item of another type becomes null and is still passed on.
            var item = e.Item as PlansSignatureView;
            (sender as Xamarin.Forms.ListView).SelectedItem = null;
            // Handlers run before the pop starts.
            CallbackEventHandlerSelectPlansSignature?.Invoke(this, item);
            await PopupNavigation.Instance.PopAsync (true);
        }

        async void TapGestureRecognizerCancel_Tapped (object sender, EventArgs e)
        {
            await _animation.AnimateAsync (sender);
            await PopupNavigation.Instance.PopAsync (true);
        }
    }
}
