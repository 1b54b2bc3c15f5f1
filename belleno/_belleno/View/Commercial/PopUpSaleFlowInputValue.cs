/*
 * Shows a popup for entering an input value on the current sale, with its view bound to the shared
 * Session.SaleCurrent object. Cancel and delete both zero InputValue and InputValueEntry before
 * closing, while confirm closes and leaves whatever the sale object holds.
 */
using System;
using _belleno.Common;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSaleFlowInputValue : ViewBasePopUp
    {
        public PopUpSaleFlowInputValue()
        {
            InitializeComponent();

            // The view's bindings resolve against the shared sale, so they act on session state
            // rather than a local copy.
            this.BindingContext = Session.SaleCurrent;
            // The delete icon appears only when a positive value is already set.
            ImageDelete.IsVisible = Session.SaleCurrent.InputValue > 0;

            this.Appearing += (sender, e) =>
            {
                EntryInputValue.Focus();
                // Places the cursor after any existing text, so typing appends to it.
                EntryInputValue.CursorPosition = EntryInputValue.Text.Length;
            };

            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 55;
        }

        protected async void TapGestureRecognizerCancel_Tapped(Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            Session.SaleCurrent.InputValue = 0;
            Session.SaleCurrent.InputValueEntry = 0;

            await PopupNavigation.Instance.PopAsync();
        }

        protected async void TapGestureRecognizerConfirm_Tapped(Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // No reset here, so the sale keeps its current values.
            await PopupNavigation.Instance.PopAsync();
        }

        private async void TapGestureRecognizerDelete_Tapped(Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Clears both fields exactly as cancel does.
            Session.SaleCurrent.InputValue = 0;
            Session.SaleCurrent.InputValueEntry = 0;

            await PopupNavigation.Instance.PopAsync();
        }
    }
}
