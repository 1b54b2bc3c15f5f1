/*
 * Lets the user pick a month and a year, then asks a web service to send that period's fiscal
 * invoices. Month and year start at the current date. The month and year picker popups hand back a
 * new model through callbacks, and that model replaces the stored field. Sending shows a loading
 * popup, calls the endpoint with the stored month number and year, removes the loading popup and
 * then shows a success or error message based on the boolean result.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using _belleno.Service;
using _belleno.View.Common;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupFiscalInvoiceSendAccountant : ViewBasePopUp
    {
        readonly ServiceApi _serviceApi = new ServiceApi();

        /// <summary>
        /// Holds the period used by the send request, so the picker callbacks must update this
        /// field and not only the label.
        /// </summary>
        MonthModel _month = new MonthModel();
        Year _year = new Year();

        public PopupFiscalInvoiceSendAccountant()
        {
            InitializeComponent();

            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
            
            _month.Name = ExtensionsMethods.GetNameMonth(DateTime.Now.Month);
            _month.Number = DateTime.Now.Month;
            _year.Value = DateTime.Now.Year;

            LabelSelectMonth.Text = _month.Name.ToUpper();
            LabelSelectYear.Text = _year.Value.ToString();
        }

        protected async void TapGestureRecognizerSend_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PushAsync(new Loading());

            // The query uses the numeric month, not the name, so picking month 3 sends month=3
            // together with the chosen year.
            bool send = await _serviceApi.GetWSGeneric($"{EndPoint.FiscalInvoiceSendAccountant}?month={_month.Number}&year={_year.Value}");

            if (send)
            {
                // The loading popup pushed before the request is on top of the stack, so it is
                // popped before the message appears, in both branches.
                await PopupNavigation.Instance.PopAsync(true);
                await _messages.Show("Envio das NF-e solicitado com sucesso", true, ETypeAlert.Success, 1, true);
            }
            else
            {
                await PopupNavigation.Instance.PopAsync(true);
                await _messages.Show("Erro ao solicitar o envio da NF-e. Verificar logs", true, ETypeAlert.Error, 2, true);
            }
        }

        async void TapGestureRecognizerSelectMonth_Tapped(object sender, EventArgs e)
        {
            var popUpSelectMonth = new PopUpSelectMonth();
            // Each tap creates a fresh picker instance and subscribes to it, so no handler from an
            // earlier picker stays attached.
            popUpSelectMonth.CallbackEventHandlerSelectedMonth += CallbackEventHandlerSelectedMonth;
            await PopupNavigation.Instance.PushAsync(popUpSelectMonth);
        }

        void CallbackEventHandlerSelectedMonth(object sender, MonthModel e)
        {
            // The whole selected model replaces the stored one, so its Number is what the next
            // send uses.
            _month = e;
            LabelSelectMonth.Text = e.Name;
            LabelSelectMonth.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
        }

        async void TapGestureRecognizerSelectYear_Tapped(object sender, EventArgs e)
        {
            var popUpSelectYear = new PopUpSelectYear(5, false);
            popUpSelectYear.CallbackEventHandlerSelectedYear += CallbackEventHandlerSelectedYear;
            await PopupNavigation.Instance.PushAsync(popUpSelectYear);
        }

        void CallbackEventHandlerSelectedYear(object sender, Year e)
        {
            _year = e;
            LabelSelectYear.Text = e.Value.ToString();
            LabelSelectYear.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Pops the popup on top of the stack, which is this one when no picker or loading
            // popup is open.
            await PopupNavigation.Instance.PopAsync(true);
        }

    }
}
