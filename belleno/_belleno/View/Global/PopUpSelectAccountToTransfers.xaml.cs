/*
 * Shows a popup that fetches the accounts available for transfers, lists them, and hands the
 * chosen account to subscribers of its callback before closing. Loading starts in the constructor
 * without being awaited. On error it shows an alert; otherwise it fills the list. The new-account
 * button opens a detail popup, and the detail popup's result is forwarded through the same
 * callback.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial;
using _belleno.Service;
using _belleno.View.Financial;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpSelectAccountToTransfers : ViewBasePopUp
	{
        /// <summary>
        /// Receives either the tapped account or a newly created one; with no subscriber, the
        /// null-conditional invoke does nothing.
        /// </summary>
        public EventHandler<AccountBankOwnerBankSlip> CallbackEventHandlerSelectAccountToTransfers;
        public PopUpSelectAccountToTransfers ()
		{
			InitializeComponent ();

            LoadAccounts();
        }

        /// <summary>
        /// Waits 500 ms before the request; the constructor does not await this method, so the
        /// popup can appear before the list is filled.
        /// </summary>
        private async void LoadAccounts()
        {
            await Task.Delay(500);

            var req = await new ServiceBankSlipHistoryApi(null).GetAccountsToTransfer();
            if (req.Errors.Any())
            {
                await _messages.Show(req.Errors.FirstOrDefault(), true, ETypeAlert.Error);
            }
            else
            {
                // The list stays hidden when the request returns no accounts.
                LW.IsVisible = req.Data.Any() ? true : false;
                LW.ItemsSource = req.Data;
            }

            // Runs on both the error and the success path.
            ImageLoading.IsVisible = false;
        }
        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection lets the same row be tapped again.
            var validate = e.Item as AccountBankOwnerBankSlip;
            (sender as ListView).SelectedItem = null;

            CallbackEventHandlerSelectAccountToTransfers?.Invoke(this, validate);

            await PopupNavigation.Instance.PopAsync(true);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await PopupNavigation.Instance.PopAsync(true);


        }

        private async void TapGestureRecognizerNewBrand_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var app = new PopUpDetailAccountBankOwnerBankSlip(new AccountBankOwnerBankSlip { New = true, Active = true });
            app.CallbackEventHandlerAccountBankOwnerBankSlip += CallbackEventHandlerAccountBankOwnerBankSlip;
            await PopupNavigation.Instance.PushAsync(app, true);
        }

        /// <summary>
        /// Pops two popups: the detail popup pushed above this one, then this popup.
        /// </summary>
        private async void CallbackEventHandlerAccountBankOwnerBankSlip(object sender, AccountBankOwnerBankSlip e)
        {
            CallbackEventHandlerSelectAccountToTransfers?.Invoke(this, e);
            await PopupNavigation.Instance.PopAsync(true);
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
