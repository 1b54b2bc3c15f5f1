/*
 * Shows the subscription plans and starts payment for the one tapped. Load first fetches the
 * company through ServiceCompanyApi and stops with an error message if that fails; otherwise it
 * binds the plan list to LW. Tapping a plan either opens a sub-plan popup or goes straight to the
 * payment popup. In the sub-plan case, the popup's callback writes the choice back into the tapped
 * plan before payment. _plansSignatureView carries the tapped plan from the tap to that callback.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Administration.Resume;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlansSignature : ViewBase
    {
        #region [ Private members ]
        /// <summary>
        /// Plan last tapped, set by LW_ItemTapped and read by the sub-plan callback; a later tap
        /// replaces it before an earlier popup answers.
        /// </summary>
        PlansSignatureView _plansSignatureView;
        #endregion

        #region [ Inicialization ]
        /// <summary>
        /// showClose shows the close image and showExpired the expired notice; Load is async void,
        /// so the constructor returns before the plans arrive.
        /// </summary>
        public PlansSignature(bool showClose = false, bool showExpired = true)
        {
            InitializeComponent();
            ImagemClose.IsVisible = showClose;
            LabelExpired.IsVisible = showExpired;
            Load();
        }
        /// <summary>
        /// With the company's access expired the plans screen can only be left by paying, so the
        /// back button is swallowed; otherwise back closes it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!Session.Company.AccessExpired)
                Back();
            return true;
        }

        async void Load()
        {
            ImageLoading.IsVisible = true;

            await Task.Delay(500);

            var sc = new ServiceCompanyApi();
            // The company result is tested through its bool conversion; on failure the plan
            // spinner gives way to the error text and no plans are requested.
            var rcompany = await sc.Get(); 
            if (!rcompany)
            {
                var msg01 = "Ocorreu um erro ao listar os planos. Tente mais tarde.";
                await _messages.Show(msg01, true, ETypeAlert.Error);
                ImageLoadingPlan.IsVisible = false;
                LabelLoading.Text = msg01;
                return;
            }

            var sps = new ServicePlansSignatureApi();
            var rps = await sps.GetAll(false);

            // Errors are joined with commas into one alert, but the returned data is still bound
            // below.
            if(rps.Errors.Any())
            {
                await _messages.Show(string.Join(",", rps.Errors.ToArray()), true, ETypeAlert.Error);
            } 

            LW.ItemsSource = rps.Data;
            // The list stays hidden when no plan comes back.
            LW.IsVisible = rps.Data.Any();
            ImageLoading.IsVisible = false;
        }
        #endregion

        #region [ Events ]
        async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var s = (sender as Frame).BindingContext;

            _plansSignatureView = s as PlansSignatureView;

            // Plans flagged LooseFiscalInvoice need a sub-plan picked first, reported back through
            // the callback.
            if (_plansSignatureView.LooseFiscalInvoice)
            {
                var popUpSubPlansSignaturePayment = new PopUpSubPlansSignaturePayment(_plansSignatureView.SubPlansSignature);
                popUpSubPlansSignaturePayment.CallbackEventPopUpSubPlansSignaturePayment += CallbackEventPopUpSubPlansSignaturePayment;
                await PopupNavigation.Instance.PushAsync(popUpSubPlansSignaturePayment);
            }
            else
            {
                PaymentPlan(_plansSignatureView);
            }
        }

        void CallbackEventPopUpSubPlansSignaturePayment(object sender, SubPlansSignatureView e)
        {
            // A null choice clears the selection, resets the price text to "Consulte" and opens no
            // payment popup.
            if (e == null)
            {
                _plansSignatureView.SubPlansSignatureChoice = null;
                _plansSignatureView.ValuePlanDetail = "Consulte";
                return;
            }

            // Sub-plan and price are copied onto the plan so the payment popup receives them in
            // the same object.
            _plansSignatureView.SubPlansSignatureChoice = e;
            _plansSignatureView.ValuePlanDetail = e.ValuePlanDetail;

            PaymentPlan(_plansSignatureView);

        }

        async void PaymentPlan(PlansSignatureView s)
        {
            var popUpPlansSignaturePayment = new PopUpPlansSignaturePayment(s);
            await PopupNavigation.Instance.PushAsync(popUpPlansSignaturePayment);
        }

        async void TapGestureRecognizerSendMessageCommercial_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Any failure opening the WhatsApp link ends in the alert below.
            try
            {
                await Launcher.OpenAsync(new Uri("whatsapp://send?phone=+5500900000000"));
            }
            catch
            {
                await _messages.Show("Não foi possível abrir o whatsApp. Tente novamente", true, ETypeAlert.Error);
            }
        }
        #endregion
    }
}
