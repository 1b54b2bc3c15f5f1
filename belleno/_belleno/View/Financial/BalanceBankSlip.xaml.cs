/*
 * Shows a bank slip balance and its transfers, and opens popups for transfer details and for a new
 * request. LoadBalance does all the fetching and display switching. The constructor,
 * pull-to-refresh and the request popup's callback each call it, and it replaces _entity and the
 * BindingContext every time. The request popup gets the current _entity. Tapping a transfer
 * fetches that transfer's details by its id.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Service;
using _belleno.Model.Financial.Resume;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BalanceBankSlip : ViewBase
    {
        private ServiceBankSlipHistoryApi _serviceBankSlipHistoryApi = new ServiceBankSlipHistoryApi(null);

        private Model.Financial.Resume.BalanceBankSlipResume _entity;

        public BalanceBankSlip()
        {
            InitializeComponent();

            // IsRefreshing is cleared as soon as the load starts, not when it finishes, because
            // LoadBalance is async void and is not awaited.
            LW.RefreshCommand = new Command(() =>
            {
                LoadBalance();
                LW.IsRefreshing = false;
            });
            LoadBalance();
        }

        private async void LoadBalance()
        {
            LabelSearchLWEmpty.IsVisible = false;            
            ImageLoading.IsVisible = true;
			StackLayoutBalance.IsVisible = false;

			await Task.Delay(1000);
			_entity = await _serviceBankSlipHistoryApi.GetBalance();

            // On errors, the messages are joined with commas, so ["a","b"] becomes "a,b". The
            // BindingContext is still set to the returned entity afterwards.
            if (_entity.Errors.Any())
            {
				StackLayoutBalance.IsVisible = false;
				LabelSearchLWEmpty.IsVisible = true;

                await _messages.Show(string.Join(",", _entity.Errors.ToArray()), true, ETypeAlert.Error);
            }
            else
            {				
				StackLayoutBalance.IsVisible = true;
                LabelSearchLWEmpty.IsVisible = false;

                // With no transfers, the list and its legend are hidden and the transfer-empty
                // label is shown instead.
                LW.IsVisible = _entity.Transfers.Any();
                LabelTransferWEmpty.IsVisible = !LW.IsVisible;
                StackLayoutLegend.IsVisible = LW.IsVisible;
                LW.ItemsSource = _entity.Transfers;
            }

            BindingContext = _entity;
            ImageLoading.IsVisible = false;
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var transfer = (e.Item as Transfer);
            (sender as ListView).SelectedItem = null;
            // The row's loading flag covers the fetch. The popup only opens when details come
            // back.
            transfer.IsVisibleLoading = true;

            await Task.Delay(1000);
            var details = await _serviceBankSlipHistoryApi.GetBalanceDetail(transfer.BankSlipTransferToOwnerId);

            if (details.Any())
                await PopupNavigation.Instance.PushAsync(new PopUpBalanceBankSlipDetails(details, transfer.StatusTransferToOwner, transfer.BankSlipTransferToOwnerId));

            transfer.IsVisibleLoading = false;
        }

		private async void TapGestureRecognizerRequest_Tapped(object sender, EventArgs e)
		{
            await _animation.AnimateAsync(sender);

			var popUpBalanceBankSlipRequest = new PopUpBalanceBankSlipRequest(_entity);
			// Subscribing here lets the balance reload when the request popup raises its event.
			popUpBalanceBankSlipRequest.CallbackEventBalanceBankSlipRequest += CallbackEventBalanceBankSlipRequest;

			await PopupNavigation.Instance.PushAsync(popUpBalanceBankSlipRequest);
		}

        private void CallbackEventBalanceBankSlipRequest(object sender, EventArgs e)
        {
            LoadBalance();
        }

        private async void TapGestureRecognizerDetails_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
			var details = await _serviceBankSlipHistoryApi.GetBalanceTransferDetails();

			if (details.Any())
				await PopupNavigation.Instance.PushAsync(new PopUpBalanceBankSlipDetails(details));
			else if (PopupNavigation.Instance.PopupStack.Any())
                await PopupNavigation.Instance.PopAsync();
        }
	}
}
