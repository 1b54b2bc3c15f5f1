/*
 * Shows a modal loading popup bound to the shared session sync status; back presses and background
 * clicks don't close it, but the tap handler pops it.
 */
using static _belleno.Common.Session;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loading : Rg.Plugins.Popup.Pages.PopupPage
    {
        public Loading()
        {
            InitializeComponent();

            CloseWhenBackgroundIsClicked = false;
            // StatusSync is shared session state, so this resets its description for every view
            // bound to it.
            StatusSync.LabelDescriptionLoading = "processando...";
            BindingContext = StatusSync;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the popup stays open.
            return true;
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
