/*
 * Shows one service invoice record (NFSe) in a popup bound to that record, with tap handlers to
 * resend, cancel, email, download, print, share and read its result log. Every handler plays the
 * tap animation first. Resending and the cancel popup's callback write new fiscal data into the
 * same bound entity, and resending also sets some labels directly. Resend and cancel set a flag,
 * so closing the popup hands the updated entity to the caller through a callback. Resending and
 * printing both read or replace the session's current sale.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Mail;
using _belleno.Model.Fiscal;
using _belleno.Model.Global;
using _belleno.Print;
using _belleno.Service;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpNFSeDetail : ViewBasePopUp
    {
        SendMailAPI _sendMailAPI;
        /// <summary>
        /// The bound record, changed in place, so the caller's callback gets these changes.
        /// </summary>
        NFSe _entity;
        ServiceNFSeHistoryApi _serviceNFSeHistoryApi;

        /// <summary>
        /// Raised from OnDisappearing, and only when _fire is set.
        /// </summary>
        public EventHandler<NFSe> CallbackNFSeDetail;
        /// <summary>
        /// Set only by the resend and cancel taps; the email, download, print, log and share taps
        /// leave it unchanged.
        /// </summary>
        public Boolean _fire;

        public PopUpNFSeDetail(NFSe obj)
        {
            InitializeComponent();

            _entity = obj;
            _serviceNFSeHistoryApi = new ServiceNFSeHistoryApi(null);
            _sendMailAPI = new SendMailAPI();

            // Leaves a 30-unit margin: on a screen 400 wide, the popup gets 370.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;

            BindingContext = _entity;
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
       
        async void TapGestureRecognizerSendResend_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Set before sending, so the caller is notified even when sending fails.
            _fire = true;

            await base.StarLoading();

            // Opened from the history the session may hold no sale; one is made for the check below.
            if (Session.SaleCurrent == null)
                Session.SaleCurrent = new Model.Commercial.Sale();

            var result = await _serviceNFSeHistoryApi.Send(_entity.SaleId, true);

            // On errors the method returns before the entity changes, so the caller receives it
            // unchanged.
            if (result.Errors.Any())
            {
                await _messages.Show($"Não foi possível gerar a NF-e. {String.Join(",", result.Errors.Select(ew => ew).ToArray())}", true, ETypeAlert.Error, 1, true, false);
                return;
            }

            // Only the session's sale of this invoice is marked; another sale it holds is left as
            // it is.
            var sale = Session.SaleCurrent.SaleId == _entity.SaleId ? Session.SaleCurrent : new Model.Commercial.Sale();

            // Every status other than Authorized takes the warning branch and marks the sale as
            // not generated.
            if (result.NFSeStatus == ENFSeStatus.Authorized)
            {
                sale.NFSeGenerated = true;
                await _messages.Show($"NF-e {result.Number} - {_entity.Client} autorizada com sucesso", true, ETypeAlert.Success, 1, true, false);
            }
            else
            {
                var msg = $"NF-e {result.Number} - {_entity.Client}  não autorizada. {result.MessageResult}";
                sale.NFSeGenerated = false;
                await _messages.Show(msg, true, ETypeAlert.Warning, 1, true, false);
            }

            // Copied into the entity so the log view and the caller see the new result; the labels
            // are set directly too.
            _entity.MessageResult = result.MessageResult;
            _entity.KeyAccess = result.KeyAccess;
            _entity.Number = result.Number;
            _entity.Serie = result.Serie;
            _entity.NFSeStatus = result.NFSeStatus;

            LabelNumber.Text = $"{result.Number} {result.Serie}";
            LabelKeyAccess.Text = result.KeyAccess;
            LabelResult.Text = result.MessageResult;

            ServiceParametersFiscalInvoiceFlexDocs _serviceParametersFiscalInvoiceFlexDocs = new ServiceParametersFiscalInvoiceFlexDocs();
            // The number just returned is passed on to the sequence update.
            _serviceParametersFiscalInvoiceFlexDocs.UpdateSequencce(result.Number);

        }

        async void TapGestureRecognizerCancelNFSe_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            _fire = true;

            var page = new PopUpCancelFiscal(_entity.SaleId, nfse: true);
            // The cancel popup's result is copied into this entity through the handler below.
            page.CallbackEventHandlerCancelFiscal += CallbackEventHandlerCancelFiscal;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page);
        }

        /// <summary>
        /// Copies result text, client, creation date, number, series and access key from the cancel
        /// result; NFSeStatus is not among them.
        /// </summary>
        void CallbackEventHandlerCancelFiscal(object sender, FiscalInvoice e)
        {
            _entity.MessageResult = e.MessageResult;
            _entity.Client = e.Client;
            _entity.CreatedAt = e.CreatedAt;
            _entity.Number = e.Number;
            _entity.Serie = e.Serie;
            _entity.KeyAccess = e.KeyAccess;
        }

        async void TapGestureRecognizerSendMail_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // The sale id goes into the query string of the NFSe endpoint path.
            await _sendMailAPI.Send(EndPoint.NFSe + $"/send-mail-by-sale-id?saleId={_entity.SaleId}", true);
        }

        async void TapGestureRecognizerDownload_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var result = await _serviceNFSeHistoryApi.GetPDFByNFSeId(_entity.NFSeId);
            // The Pdf value returned for this record is opened with the system launcher.
            await Launcher.OpenAsync(result.Pdf);
        }

        async void TapGestureRecognizerPrint_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // With no printer selected, the printer screen opens and nothing prints; the user must
            // tap print again.
            if (!Session.ParametersMobile.IsPrinterSelected)
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Administration.Printers());
                return;
            }

            // Replaces whatever sale the session held with the data fetched for this record.
            Session.SaleCurrent = await _serviceNFSeHistoryApi.GetToPrint(_entity.NFSeId);

            await PrintNFSe.Print(null, false);
        }

        async void TapGestureRecognizerLog_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Shows the latest MessageResult, which resend and cancel may have replaced.
            var alert = new AlertView() { Description = _entity.MessageResult, Read = true };
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Administration.PopUpAlertDetail(alert));
        }

        protected async void TapGestureRecognizerShareNFSe_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Waits 500 ms after the animation before fetching the file.
            await Task.Delay(500);
            try
            {
                // The FullPath of the result is shared as a PDF file.
                var filePath = await _serviceNFSeHistoryApi.GetPDFByNFSeId(_entity.NFSeId);

                ShareFileRequest req = new ShareFileRequest
                {
                    Title = "Segue NFS-e",
                    File = new ShareFile(filePath.FullPath, "application/pdf")
                };
                await Share.RequestAsync(req);
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível compartilhar. Tente novamente.", true, ETypeAlert.Error, 1, false, false);
            }
        }

        protected override void OnDisappearing()
        {
            // Raised only after a resend or cancel tap, and only when a handler is attached.
            if (_fire)
                if (CallbackNFSeDetail != null)
                    CallbackNFSeDetail(this, _entity);

            base.OnDisappearing();
        }
    }
}
