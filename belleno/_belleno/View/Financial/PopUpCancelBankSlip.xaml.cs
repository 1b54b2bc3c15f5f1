/*
 * Cancels a bank slip from a popup. Typing a reason of at least 15 characters enables the confirm
 * frame. Tapping cancel shows a loading popup, sends the stored slip id and the reason to the
 * cancel service, removes the loading popup, and then shows either the joined errors or a success
 * message. On success, subscribers are notified first.
 */
using System.Linq;

namespace _belleno.View.Financial {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PopUpCancelBankSlip : global::_belleno.Common.ViewBasePopUp {
        
        private global::System.Guid _bankSlipId;
        
        public global::System.EventHandler<global::_belleno.Model.Financial.BankSlip> 
        CallbackCancelBankSlip;
        
        public PopUpCancelBankSlip(global::System.Guid bankSlipId) {
            this.InitializeComponent();
            // The id is kept until the tap handler sends it to the service.
            this._bankSlipId = bankSlipId;
        }
        
        protected async void TapGestureRecognizerCancel_Tapped(object sender, global::System.EventArgs e) {
            await _animation.AnimateAsync(sender);     

            await global::Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new _belleno.View.Common.Loading(), true);

            var bankSlip = new global::_belleno.Model.Financial.BankSlip();
            var service = new global::_belleno.Service.ServiceBankSlipHistoryApi(null);
            var result = await service.CanceBankSlip(_bankSlipId, this.EntryReason.Text);

            if (result.Errors.Any())
            {
                // Removes the loading popup pushed above before the error alert is shown.
                await global::Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                await _messages.Show(string.Join(",", result.Errors.ToArray()), true, global::_belleno.Common.Enums.ETypeAlert.Error, 1, true, false);
            }
            else
            {
                // Subscribers receive the empty BankSlip built above, not data from the service
                // result.
                this.CallbackCancelBankSlip?.Invoke(this, bankSlip);

                await global::Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                await _messages.Show("Boleto cancelado com sucesso", true, global::_belleno.Common.Enums.ETypeAlert.Success, 1, true, true);
            }
        }

        private void EntryReason_TextChanged(object sender, global::Xamarin.Forms.TextChangedEventArgs e)
        {
            // The counter caps at 15. For example, 9 characters shows "9/15 (mínimo)" and keeps
            // confirm disabled at opacity .25.
            if (e.NewTextValue.Length >= 15)
            {
                LabelCount.Text = "15/15 (mínimo)";
                this.FrameConfirm.IsEnabled = true;
                this.FrameConfirm.Opacity = 1;
            }
            else
            {
                LabelCount.Text = $"{e.NewTextValue.Length}/15 (mínimo)";
                this.FrameConfirm.IsEnabled = false;
                this.FrameConfirm.Opacity = .25;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back button, so this popup cannot be closed that way.
            return true;
        }
    }
}
