/*
 * Shows a popup that asks the user to confirm a transfer of a bank-slip balance to one of their
 * bank accounts. The constructor binds the given resume object and preselects its default account,
 * if it has one. Tapping the account label opens a second popup, and its callback writes the
 * chosen account id onto the same entity. Send passes that id to ConfirmRequest. When the popup
 * disappears it raises an event so the opener can react.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.View.Global;
using _belleno.Service;
using _belleno.Model.Financial;
using Rg.Plugins.Popup.Services;
using _belleno.Model.Financial.Resume;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpBalanceBankSlipRequest : ViewBasePopUp
    {
        public event EventHandler CallbackEventBalanceBankSlipRequest;

        /// <summary>
        /// Shared with the binding context and changed in place: AccountBankOwnerBankSlipId always
        /// holds the account the request will use.
        /// </summary>
        private BalanceBankSlipResume _entity;


        ServiceBankSlipHistoryApi _serviceBankSlipHistoryApi = new ServiceBankSlipHistoryApi();
        public PopUpBalanceBankSlipRequest(BalanceBankSlipResume obj)
        {

            InitializeComponent();
            _entity = obj;
            BindingContext = _entity;


            // Popup width is the screen width minus 30, so a 390-wide screen gives 360.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;      
            // With no default account the label stays empty, and send refuses until the user picks
            // one.
            if(_entity.AccountOwnerDefault != null)
            {
                LabelSeletecAccountToTransfer.Text = _entity.AccountOwnerDefault.NameDetail;
                _entity.AccountBankOwnerBankSlipId = _entity.AccountOwnerDefault.AccountBankOwnerBankSlipId;
            }
        }

        //envio
        protected async void TapGestureRecognizerSend_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The label text stands in for "an account was chosen".
            if (string.IsNullOrEmpty(LabelSeletecAccountToTransfer.Text)) {
                await _messages.Show("Escolha a conta para resgate", true, ETypeAlert.Error, 1);
                return;
            }

            // The visible loading image works as a busy flag, so extra taps do not send a second
            // request while one is running.
            if (ImageLoadingConfirm.IsVisible)
                return;

            ImageLoadingConfirm.IsVisible = true;
            LabelConfirm.IsVisible = false;

            var res = await _serviceBankSlipHistoryApi.ConfirmRequest(_entity.AccountBankOwnerBankSlipId);
            if (res)
            {
                var messsages = new List<string>()
                {
                    "Transferência solicitada com sucesso",
                    $"Valor final a ser transferido { _entity.BalanceToTransferDetail}",
                    $"Em até 30 minutos o valor estará disponível na sua conta",
                };
                await _messages.Show(messsages, true, ETypeAlert.Success, 1,true);
            }
            else { 
                // On failure the confirm label comes back so the user can try again.
                LabelConfirm.IsVisible = true;
                ImageLoadingConfirm.IsVisible = false;
            }
            
        }

        //cancelar
        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            
            // Cancel is ignored while a request is running.
            if (ImageLoadingConfirm.IsVisible)
                return;

            await PopupNavigation.Instance.PopAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Raised on every disappearance, cancel included, with null event args.
            CallbackEventBalanceBankSlipRequest?.Invoke(this, null);
        }

        async void TapGestureRecognizerSelectAccountToTransfer_Tapped(System.Object sender, System.EventArgs e)
        {
            var pop = new PopUpSelectAccountToTransfers();
            pop.CallbackEventHandlerSelectAccountToTransfers += CallbackEventHandlerSelectAccountToTransfers;
            await PopupNavigation.Instance.PushAsync(pop);
        }

        async void CallbackEventHandlerSelectAccountToTransfers(object sender, AccountBankOwnerBankSlip e)
        {
            LabelSeletecAccountToTransfer.Text = e.NameDetail;
            _entity.AccountBankOwnerBankSlipId = e.AccountBankOwnerBankSlipId;
            // Sets the label colour to the default once an account is picked.
            LabelSeletecAccountToTransfer.TextColor = ColorsApp.LabelDefault;
        }

    }
}
