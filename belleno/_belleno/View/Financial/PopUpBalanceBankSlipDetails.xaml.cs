/*
 * Code-behind for a popup that lists bank slip resume items and, when a transfer-to-owner id is
 * supplied, offers two receipt actions. The constructor shows or hides the receipt frames and the
 * resume section based on its optional arguments. Both tap handlers follow the same path: animate
 * the sender, skip if their loading image is visible, wait 500 ms, then call GetReceipt. The only
 * difference is the boolean flag passed. On errors, the messages are joined with commas and shown
 * in one alert.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial.Resume;
using _belleno.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpBalanceBankSlipDetails
    {
        /// <summary>
        /// Set only in the constructor; both tap handlers read .Value, so this must be non-null
        /// whenever they run.
        /// </summary>
        private readonly Guid? _bankSlipTransferToOwnerId;
        public PopUpBalanceBankSlipDetails(IEnumerable<BalanceBankSlipResume> r, EStatusTransferToOwner? statusTransferToOwner = null, Guid? bankSlipTransferToOwnerId = null)
        {
            InitializeComponent();

            _bankSlipTransferToOwnerId = bankSlipTransferToOwnerId;
            this.LW.ItemsSource = r;
            // Receipt frames appear only when an id was passed, which keeps the handlers from
            // reading a null id.
            this.FrameViewReceipt.IsVisible = bankSlipTransferToOwnerId.HasValue;
            this.FrameViewReceiptSendMail.IsVisible = bankSlipTransferToOwnerId.HasValue;
            // A null status or any status other than Success hides the resume section.
            this.StackLayoutResume.IsVisible = statusTransferToOwner != null && statusTransferToOwner == EStatusTransferToOwner.Success;
        }

        /// <summary>
        /// Clearing the selection removes the highlight and lets the same row be tapped again.
        /// </summary>
        private void LW_ItemTapped(object sender, ItemTappedEventArgs e) => (sender as ListView).SelectedItem = null;

        private async void TapGestureRecognizerViewReceipt_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            if (this.ImageLoading.IsVisible)
                return;

            await Task.Delay(500);

            var serviceBankSlipHistoryApi = new ServiceBankSlipHistoryApi();
            // With false, the returned data is formatted and opened through the launcher.
            var response = await serviceBankSlipHistoryApi.GetReceipt(_bankSlipTransferToOwnerId.Value, false);

            if (response.Errors.Any())
            {
                await _messages.Show(string.Join(",", response.Errors.ToArray()), true, ETypeAlert.Error, 1);
                    return;
            }

            await Launcher.OpenAsync(response.Data.FormatLinkURL());
        }
        private async void TapGestureRecognizerViewReceiptSendMail_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            if (this.ImageLoadingSendMail.IsVisible)
                return;

            await Task.Delay(500);

            var serviceBankSlipHistoryApi = new ServiceBankSlipHistoryApi();
            // With true, the data is not used; on success only a confirmation message is shown.
            var response = await serviceBankSlipHistoryApi.GetReceipt(_bankSlipTransferToOwnerId.Value, true);

            if (response.Errors.Any())
            {
                await _messages.Show(string.Join(",", response.Errors.ToArray()), true, ETypeAlert.Error, 1);
                return;
            }

            await _messages.Show("Resumo enviado por e-mail, aguarde 1m e verifique sua caixa de entrada", true, ETypeAlert.Success, 1);
        }
    }
}
