/*
 * A Xamarin.Forms page that lists the active payment conditions and attaches the one the user taps
 * to the sale held in Session.SaleCurrent. A tap clears the sale's payment-condition, receivable
 * and bank-slip lists and records the chosen condition. Depending on the constructor flag, it then
 * opens the loose bank-slip popup or pushes the sale summary page. The list is fetched again each
 * time the page appears. Admin users also get a button that opens a popup for a new condition, and
 * that popup's callback refreshes the list.
 */
using belleno.Common;
using belleno.Enumerator;
using belleno.Model.Commercial;
using belleno.Model.Financial;
using belleno.Repository;
using RestSharp;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleFlowPaymentCondition : ViewBase
    {

        /// <summary>
        /// Set once in the constructor; it controls the title, whether the form-payment list is
        /// reset, and which page follows a tap.
        /// </summary>
        bool _looseBankSlip;

        Repository<PaymentCondition> _repository = new Repository<PaymentCondition>();

        public SaleFlowPaymentCondition(bool looseBankSlip = false)
        {
            InitializeComponent();

            _looseBankSlip = looseBankSlip;

            LabelTitle.Text =_looseBankSlip? "Meus boletos" : Session.SaleCurrent.TypeSale.NameCapitalize;



            ImageNew.IsVisible = Session.ApplicationUser.IsAdmin;

            KeyboardDevice.ShowKeyboard();

            
        }

        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await this._animation.AnimateAsync(sender);

            var item = (sender as Frame).BindingContext;
            var paymentCondition = item as Model.Financial.PaymentCondition;

            // Earlier choices are dropped so the sale carries only the condition tapped now, with
            // no receivables or bank slips left over from a previous condition.
            Session.SaleCurrent.SalePaymentCondition.Clear();
            Session.SaleCurrent.AccountsReceivableRelease.Clear();
            Session.SaleCurrent.BankSlip.Clear();

            if (_looseBankSlip)
            {
                // In loose bank-slip mode the form-payment list is cut down to one entry, built
                // from the sale's current FormPayment.
                Session.SaleCurrent.SaleFormPayment.Clear();
                Session.SaleCurrent.SaleFormPayment.Add(new SaleFormPayment()
                {
                    FormPaymentId = Session.SaleCurrent.FormPayment.FormPaymentId
                }
                );
            }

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

            // Inactive conditions are filtered out here rather than by the repository call, so a
            // deactivated condition drops out of the list on the next reload.
            LW.ItemsSource = list.Where(ew => ew.Active).ToList();

        }

        protected override void OnAppearing()
        {
            LoadListView();
            base.OnAppearing();
        }

        private async void TapGestureRecognizerNewPaymentCondition_TappedAsync(object sender, EventArgs e)
        {
            await this._animation.AnimateAsync(sender);

            var paymentConditionDetail = new Financial.PopUpDetailPaymentCondition(new PaymentCondition() { New = true, Active = true });
            // The popup starts out with a condition marked New and Active, and this subscription
            // lets it trigger a refetch of the list through its callback.
            paymentConditionDetail.CallbackEventHandlerPaymentCondiction += CallbackEventHandlerPaymentCondiction;

            await PopupNavigation.Instance.PushAsync(paymentConditionDetail, true);

        }

        private void CallbackEventHandlerPaymentCondiction(object sender, EventArgs e)
        {
            LoadListView();
        }
    }
}
