/*
 * Popup for one bank slip default instructions record. Saving validates the record, then creates
 * or updates it through the API service, closes the popup and raises the callback. Deleting
 * removes the record by its id, then closes the popup and raises the same callback.
 */
using System;
using System.Linq;
using _belleno.Common;
using static _belleno.Common.Enums;
using static _belleno.Common.Session;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailBankSlipDefaultInstructions : ViewBasePopUp
    {
        protected Model.Financial.BankSlipDefaultInstructions _entity;

        private readonly ServiceBankSlipDefaultInstructionsApi _serviceBankSlipDefaultInstructionsApi  = new ServiceBankSlipDefaultInstructionsApi();
        
        public EventHandler CallbackEventHandlerBankSlipDefaultInstructions;
        
        public PopUpDetailBankSlipDefaultInstructions(Model.Financial.BankSlipDefaultInstructions bankSlipDefaultInstructions)
        {
            InitializeComponent();

            this._entity = bankSlipDefaultInstructions;

            // Save validates and sends this same instance, so whatever the bindings write to it is
            // what gets saved.
            this.BindingContext = this._entity;
            
            // Leaves a 30-unit margin, so a 400-wide screen gives a 370-wide popup.
            this.StacklayoutPopUp.WidthRequest = DataDeviceAndApp.screenWidth - 30;
        }
        
        async void TapGestureRecognizerSave_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            
            FluentValidation.BankSlipDefaultInstructionsFluentValidation validation = new FluentValidation.BankSlipDefaultInstructionsFluentValidation();

            var result = validation.Validate(_entity);

            if (result.IsValid)
            {
                // The New flag picks PostNew or Update, and the popup closes only after that
                // awaited call returns.
                if (_entity.New)
                {
                    await _serviceBankSlipDefaultInstructionsApi.PostNew(_entity);
                }
                else
                {
                    await _serviceBankSlipDefaultInstructionsApi.Update(_entity);
                }

                await PopupNavigation.Instance.PopAsync(true);
                
                // The caller must subscribe before a save or delete finishes, because this is
                // invoked directly once the popup has been popped.
                CallbackEventHandlerBankSlipDefaultInstructions(this, null);
            }
            else
            {
                // Every failed rule's message goes into one list shown in a single error alert,
                // and the popup stays open.
                var messageErrors = result.Errors.Select(ew => ew.ErrorMessage).ToList();

                await _messages.Show(messageErrors, true, ETypeAlert.Error);
            }
        }

        async void TapGestureRecognizerDeleteRelease_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            
            // Delete needs only the id and skips validation.
            await _serviceBankSlipDefaultInstructionsApi.Delete(_entity.BankSlipDefaultInstructionsId);
            
            await PopupNavigation.Instance.PopAsync(true);
            
            CallbackEventHandlerBankSlipDefaultInstructions(this, null);
        }
    }
}
