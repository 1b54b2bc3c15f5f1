/*
 * Loads a list from the accounts-receivable service each time the popup appears and shows either
 * the list or an empty-state layout. Cancel animates the tapped control, then closes the popup;
 * tapping a row only clears its selection.
 */
using _belleno.Common;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpAccountsReceivableFutureMonths : ViewBasePopUp
    {
        readonly ServiceAccountsReceivableApi _serviceAccountsReceivableApi = new ServiceAccountsReceivableApi();
        public PopUpAccountsReceivableFutureMonths()
        {
            InitializeComponent();
            // Width is the stored screen width minus 50, e.g. 400 gives 350, leaving a margin
            // around the popup.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 50;
        }

        protected override async void OnAppearing()
        {
            await StarLoading();
            var invoices = await _serviceAccountsReceivableApi.GetDashboardFuture();
            LW.ItemsSource = invoices;
            // Exactly one of the list and the empty-state layout is visible.
            LW.IsVisible = invoices.Any();
            StackLayoutsearchLWEmpty.IsVisible = !LW.IsVisible;
            await EndLoading(false, "Ação realizada com sucesso", false);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Setting SelectedItem to null removes the row highlight after every tap.
        /// </summary>
        private void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
