/*
 * A popup that emails documents for the sale held in Session.SaleCurrent: the sale, the sale with
 * its fiscal invoice, the bank slip, or the fiscal invoice alone. Each send handler plays the tap
 * animation on the tapped element. It then calls SendMailAPI.Send with an endpoint URL whose
 * saleId query parameter is the current SaleId, and closes every open popup. Cancel closes only
 * this popup and sends nothing.
 */
using _belleno.Common;
using _belleno.Custom;
using _belleno.Mail;
using _belleno.Model;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    /// <summary>
    /// Envio de e-mail
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSendMailSaleFiscalInvoice : Rg.Plugins.Popup.Pages.PopupPage
    {
        protected AnimationEffect _animation = new AnimationEffect();

        /// <summary>
        /// One instance is shared by all the send handlers.
        /// </summary>
        private SendMailAPI _sendMailAPI = new SendMailAPI();

        public PopUpSendMailSaleFiscalInvoice()
        {
            InitializeComponent();

            // The popup is 30 units narrower than the screen, so a 360-wide screen gives a
            // 330-wide popup.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;

            // The XAML bindings read from the current sale.
            BindingContext = Session.SaleCurrent;
        }

        protected async void TapGestureRecognizerSendSale_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await _sendMailAPI.Send(string.Format("{0}?saleId={1}", EndPoint.SaleSendMail, Session.SaleCurrent.SaleId), true);

            // PopAllAsync empties the whole popup stack, not just this page.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
        }

        protected async void TapGestureRecognizerSendSaleAndFiscalInvoice_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await _sendMailAPI.Send(string.Format("{0}?saleId={1}", EndPoint.SaleSendMail, Session.SaleCurrent.SaleId), true);
            // This runs only after the sale mail call above has finished, because each Send is
            // awaited in turn.
            await _sendMailAPI.Send(string.Format("{0}?saleId={1}", EndPoint.FiscalInvoiceSendMailBySaleId, Session.SaleCurrent.SaleId), true);

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
        }

        protected async void TapGestureRecognizerSendBankSlip_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await _sendMailAPI.Send(string.Format("{0}?saleId={1}", EndPoint.BankSlipSendMailBySaleId, Session.SaleCurrent.SaleId), true);

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
        }

        protected async void TapGestureRecognizerSendFiscalInvoice_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await _sendMailAPI.Send(string.Format("{0}?saleId={1}", EndPoint.FiscalInvoiceSendMailBySaleId, Session.SaleCurrent.SaleId), true);

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // PopAsync removes only the top popup, so any popup beneath stays open.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
