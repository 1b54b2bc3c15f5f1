/*
 * A page bound to the current sale in Session that shows the payment conditions whose Active flag
 * is set and records the user's choice on that sale. When an item is tapped, the sale's existing
 * condition, receivable and bank-slip entries are cleared before the new condition is added and
 * stored in PaymentCondition. The looseBankSlip flag decides whether the bank-slip interest and
 * due-date popup or the sale summary comes next. The list is reloaded in OnAppearing and again
 * after the new-condition popup reports back. Only admin users see that popup's button.
 */
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using _belleno.Repository;
using RestSharp;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleFlowPaymentCondition : ViewBase
    {

        /// <summary>
        /// When true, the page works on loose bank slips: it shows a fixed title and ends in a
        /// popup instead of the summary page.
        /// </summary>
        bool _looseBankSlip;

        Repository<PaymentCondition> _repository = new Repository<PaymentCondition>();

        public SaleFlowPaymentCondition(bool looseBankSlip = false)
        {
            InitializeComponent();

            _looseBankSlip = looseBankSlip;

            // Outside loose bank-slip mode the title comes from the sale's type, so
            // Session.SaleCurrent.TypeSale must already be set.
            LabelTitle.Text =_looseBankSlip? "Meus boletos" : Session.SaleCurrent.TypeSale.NameCapitalize;



            ImageNew.IsVisible = Session.ApplicationUser.IsAdmin;

            KeyboardDevice.ShowKeyboard();

            
        }

        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await this._animation.AnimateAsync(sender);

            var item = (sender as Frame).BindingContext;
            // The tapped Frame's BindingContext is the list row, which is expected to be a
            // PaymentCondition.
            var paymentCondition = item as Model.Financial.PaymentCondition;

            Session.SaleCurrent.SalePaymentCondition.Clear();
            Session.SaleCurrent.AccountsReceivableRelease.Clear();
            Session.SaleCurrent.BankSlip.Clear();

            if (_looseBankSlip)
            {
                Session.SaleCurrent.SaleFormPayment.Clear();
                Session.SaleCurrent.SaleFormPayment.Add(new SaleFormPayment()
                {
                    FormPaymentId = Session.SaleCurrent.FormPayment.FormPaymentId
                }
                );
            }

            // This runs after the clears above, so SalePaymentCondition ends up holding exactly
            // one entry, which links the sale's id to the chosen condition.
            Session.SaleCurrent.SalePaymentCondition.Add(new SalePaymentCondition()
            {
                SaleId = Session.SaleCurrent.SaleId,
                PaymentConditionId = paymentCondition.PaymentConditionId
            }
                );


            Session.SaleCurrent.PaymentCondition = paymentCondition;

            if (_looseBankSlip)
            {
                await PopupNavigation.Instance.PushAsync(new View.Financial.PopUpBankSlipInterestAndEditDueDateLoose(), true);
            }
            else
            {

                await Navigation.PushModalAsync(new SaleFlowResume());
            }

        }

        private void CallbackEventBankSlipInterestAndEditDueDate(object sender, bool e)
        {
           
        }

        private async void LoadListView()
        {
            var list = _repository.GetAll("Name");

            LW.ItemsSource = list.Where(ew => ew.Active).ToList();

        }

        protected override void OnAppearing()
        {
            // Reloading on every appearance picks up changes made on other pages before the page
            // is shown again.
            LoadListView();
            base.OnAppearing();
        }

        private async void TapGestureRecognizerNewPaymentCondition_TappedAsync(object sender, EventArgs e)
        {
            await this._animation.AnimateAsync(sender);

            var paymentConditionDetail = new Financial.PopUpDetailPaymentCondition(new PaymentCondition() { New = true, Active = true });
            paymentConditionDetail.CallbackEventHandlerPaymentCondiction += CallbackEventHandlerPaymentCondiction;

            await PopupNavigation.Instance.PushAsync(paymentConditionDetail, true);

        }

        private void CallbackEventHandlerPaymentCondiction(object sender, EventArgs e)
        {
            LoadListView();
        }
    }
}
