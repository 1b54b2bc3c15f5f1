/*
 * Shows a popup whose bindings read from a given TopProduct and sizes it to the screen; a cancel
 * tap plays an animation, then closes the popup.
 */
using System;
using _belleno.Model.Commercial.Resume;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpProductDetail : _belleno.Common.ViewBasePopUp
    {

        public PopUpProductDetail(TopProduct product)
        {
            InitializeComponent();

            BindingContext = product;

            // Leaves 30 units of the screen width as margin; for example, a 400-wide screen gives
            // a 370-wide layout.
            StacklayoutPopUp.WidthRequest = _belleno.Common.Session.DataDeviceAndApp.screenWidth - 30;
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Awaiting the animation first lets it finish before the popup is removed.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
