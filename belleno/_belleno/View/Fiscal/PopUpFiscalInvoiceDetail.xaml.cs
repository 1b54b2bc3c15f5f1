/*
 * Shows one fiscal invoice (NF-e) as a popup bound to the given view object, with tap actions to
 * close, send or resend it, cancel it through a child popup, email it, download, print, view its
 * result log and share its PDF. Send and cancel write their results onto that same object and set
 * _fire, so that OnDisappearing hands the object back through CallbackFiscalInvoiceDetail. Send
 * and print both work through Session.SaleCurrent, which the rest of the app shares: send may
 * create it or attach the new invoice to it, and print replaces it with the sale fetched for
 * printing.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Mail;
using _belleno.Model.Fiscal.Resume;
using _belleno.Model.Global;
using _belleno.Print;
using _belleno.Service;
using _belleno.View.Administration;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpFiscalInvoiceDetail : _belleno.Common.ViewBasePopUp
    {
        /// <summary>
        /// The invoice on screen; send and cancel overwrite its fields and it is what the callback
        /// returns.
        /// </summary>
        private FiscalInvoiceView _entity;

        /// <summary>
        /// Raised only from OnDisappearing, and only when _fire is set.
        /// </summary>
        public EventHandler<FiscalInvoiceView> CallbackFiscalInvoiceDetail;

        /// <summary>
        /// Set at the start of send and cancel, before their outcome is known, so a failed send
        /// still raises the callback.
        /// </summary>
        public bool _fire;

        private SendMailAPI _sendMailAPI = new SendMailAPI();
        private ServiceFiscalInvoiceHistoryApi _serviceFiscalInvoiceHistoryApi = new ServiceFiscalInvoiceHistoryApi(null);
        public PopUpFiscalInvoiceDetail(FiscalInvoiceView obj)
        {
            InitializeComponent();

            this._entity = obj;

            // Keeps the popup 30 narrower than the screen, e.g. a 400-wide screen gives 370.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;

            BindingContext = _entity;
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void TapGestureRecognizerSendResend_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            _fire = true;

            await StarLoading();

            // The session may hold no sale while viewing an invoice from history; one is created
            // so the send (which reads its referenced keys) has somewhere to read.
            if (Session.SaleCurrent == null)
            {
                Session.SaleCurrent = new Model.Commercial.Sale();
            }

            var r = await _serviceFiscalInvoiceHistoryApi.Send(_entity.SaleId, true);

            // On any error the handler stops here, leaving the entity and labels unchanged, though
            // _fire is already set.
            if (r.Errors.Any())
            {
                await _messages.Show("Não foi possível gerar a NF-e. " + string.Join(",", r.Errors.Select(ew => ew).ToArray()), true, ETypeAlert.Error, 1, true);
                return;
            }

            // The result goes to the session's sale only when it is this invoice's sale; another
            // sale the session holds keeps its own invoice.
            var sale = Session.SaleCurrent.SaleId == _entity.SaleId ? Session.SaleCurrent : new Model.Commercial.Sale();

            // Replaces any earlier invoice on the sale; when the sale is the new throwaway one,
            // these values are not kept anywhere.
            sale.FiscalInvoice = new Model.Fiscal.FiscalInvoice
            {
                KeyAccess = r.KeyAccess,
                FiscalInvoiceStatus = r.FiscalInvoiceStatus,
                Number = r.Number
            };

            // Only this status marks the sale as generated; every other returned status clears the
            // flag and shows the service message as a warning.
            if (r.FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice)
            {
                sale.FiscalInvoiceGenerated = true;
                await _messages.Show($"NF-e {r.Number} - {_entity.Client} autorizada com sucesso", true, ETypeAlert.Success, 1, true);
            }
            else
            {
                var msg = $"NF-e {r.Number} - {_entity.Client}  não autorizada. {r.MessageResult}";

                sale.FiscalInvoiceGenerated = false;

                await _messages.Show(msg, true, ETypeAlert.Warning, 1, true);
            }

            // Copied onto the entity so the caller receives the new values through the callback.
            _entity.MessageResult = r.MessageResult;
            _entity.KeyAccess = r.KeyAccess;
            _entity.Number = r.Number;
            _entity.Serie = r.Serie;
            _entity.FiscalInvoiceStatus = r.FiscalInvoiceStatus;

            // Labels are set by hand as well as through the entity, e.g. number 123 and series 1
            // show as "123 1".
            LabelNumber.Text = $"{r.Number} {r.Serie}";
            LabelKeyAccess.Text = r.KeyAccess;
            LabelResult.Text = r.MessageResult;

            // Runs after every send that returned no errors, authorised or not, passing the
            // returned number.
            var service = new ServiceParametersFiscalInvoiceFlexDocs();
            service.UpdateSequencce(r.Number);
        }

        private async void TapGestureRecognizerCancelFiscalInvoice_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            _fire = true;

            // The cancel outcome comes back through CallbackEventHandlerCancelFiscal, which
            // updates the entity.
            var page = new PopUpCancelFiscal(_entity.SaleId);
            page.CallbackEventHandlerCancelFiscal += CallbackEventHandlerCancelFiscal;
            await PopupNavigation.Instance.PushAsync(page);
        }

        /// <summary>
        /// Copies the cancel result onto the shown entity, including the status.
        /// </summary>
        private void CallbackEventHandlerCancelFiscal(object sender, Model.Fiscal.FiscalInvoice e)
        {
            _entity.MessageResult = e.MessageResult;
            _entity.Client = e.Client;
            _entity.CreatedAt = e.CreatedAt;
            _entity.Value = e.ValueFinalSaleWithDiscount;
            _entity.TypeSale = e.TypeSale;
            _entity.Number = e.Number;
            _entity.Serie = e.Serie;
            _entity.KeyAccess = e.KeyAccess;
            _entity.FiscalInvoiceStatus = e.FiscalInvoiceStatus;
        }

        private async void TapGestureRecognizerSendMail_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // The sale is identified only by its id in the query string; nothing is shown here
            // about the outcome.
            await _sendMailAPI.Send($"{EndPoint.FiscalInvoiceSendMailBySaleId}?saleId={_entity.SaleId}");
        }

        private async void TapGestureRecognizerDownload_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Unlike sharing, a failure here is not caught, and the launcher opens the returned
            // Pdf value.
            var pdf = await _serviceFiscalInvoiceHistoryApi.GetPDFBySaleId(_entity.SaleId);

            await Launcher.OpenAsync(pdf.Pdf);
        }

        private async void TapGestureRecognizerPrint_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // With no printer selected, the printer list opens and this print is dropped; the user
            // must tap again afterwards.
            if (!_belleno.Common.Session.ParametersMobile.IsPrinterSelected)
            {
                await PopupNavigation.Instance.PushAsync(new Printers());
                return;
            }

            // Overwrites the session's current sale because the print routine takes no arguments
            // and reads from the session.
            Session.SaleCurrent = await _serviceFiscalInvoiceHistoryApi.GetToPrint(_entity.SaleId);

            await PrintFiscalInvoice.Print();
        }

        private async void TapGestureRecognizerLog_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The stored result message is shown as an alert already marked read.
            await PopupNavigation.Instance.PushAsync(new PopUpAlertDetail(new AlertView { Description = _entity.MessageResult, Read = true }));
        }

        protected async void TapGestureRecognizerShareFiscalInvoice_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Task.Delay(500);

            // Any failure to fetch or share the PDF is turned into a retry message instead of
            // escaping the async void handler.
            try
            {
                var pdf = await _serviceFiscalInvoiceHistoryApi.GetPDFBySaleId(_entity.SaleId);

                await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
                {
                    Title = "Segue NF-e",
                    File = new ShareFile(pdf.FullPath,"application/pdf"),
                });
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível compartilhar. Tente novamente.", true, ETypeAlert.Error, 1, false);
            }
        }

        protected override void OnDisappearing()
        {
            // Invoked before base.OnDisappearing, and never when neither send nor cancel was
            // tapped.
            if (_fire) { CallbackFiscalInvoiceDetail?.Invoke(this, _entity); }

            base.OnDisappearing();
        }
    }
}
