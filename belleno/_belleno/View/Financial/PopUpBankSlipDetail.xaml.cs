/*
 * Shows one bank slip's details in a popup and runs the actions a user can take on it: cancel,
 * manual write-off, mail, download, print, share, message, call and map navigation. The
 * constructor binds the slip and enables the cancel and manual-paid panels only when the session
 * user's permission, a flag on the slip and its unpaid state all hold. Cancel and manual write-off
 * open child popups, and their callbacks change the slip's status on _entity and raise
 * CallbackBankSlipDetail. Sharing fetches a PDF from the service when
 * Session.Dashboard.MobileDataOn is set, and otherwise shares the file PrintBankSlip generates.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Mail;
using _belleno.Model.Financial;
using _belleno.Model.Financial.Resume;
using _belleno.Model.Global;
using _belleno.Model.Global.Resume;
using _belleno.Print;
using _belleno.Service;
using _belleno.View.Administration;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpBankSlipDetail : ViewBasePopUp
    {
        /// <summary>
        /// The slip being shown and the binding context; the cancel and manual-paid callbacks
        /// change its status and pass this same instance to CallbackBankSlipDetail.
        /// </summary>
        BankSlipView _entity;
        SendMailAPI _sendMailAPI = new SendMailAPI();
        ServiceBankSlipHistoryApi _serviceBankSlipHistoryApi = new ServiceBankSlipHistoryApi(null);

        /// <summary>
        /// Raised with _entity after a cancel or a successful manual write-off; the
        /// null-conditional invoke means a subscriber is optional.
        /// </summary>
        public EventHandler<BankSlipView> CallbackBankSlipDetail;
        public string url;

        /// <summary>
        /// screenWidht is subtracted from the device screen width, so a 400-wide screen with the
        /// default 30 requests a 370-wide popup.
        /// </summary>
        public PopUpBankSlipDetail(BankSlipView obj, int screenWidht = 30)
        {
            InitializeComponent();

            _entity = obj;
            this.BindingContext = _entity;

            //Dimensões
            this.StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - screenWidht;
            this.BindingContext = _entity;

            // Enabled state and opacity use the same three conditions: user permission, the slip's
            // AllowManualPaid and not yet paid. A disabled panel is dimmed to 0.5.
            this.StackLayoutAllowManualPaid.IsEnabled = Session.ApplicationUser.AllowManualPaidBankSlip && _entity.AllowManualPaid && !_entity.IsPaid;
            this.StackLayoutAllowManualPaid.Opacity = Session.ApplicationUser.AllowManualPaidBankSlip && _entity.AllowManualPaid && !_entity.IsPaid ? 1 : 0.5f;

            // Same pattern as the manual-paid panel, but it checks the slip's PermittedOptions and
            // the user's cancel permission.
            this.StackLayoutAllowCancel.IsEnabled = Session.ApplicationUser.AllowCancelBankSlip && _entity.PermittedOptions && !_entity.IsPaid;
            this.StackLayoutAllowCancel.Opacity = Session.ApplicationUser.AllowCancelBankSlip && _entity.PermittedOptions && !_entity.IsPaid ? 1 : 0.5f;

            // Builds the PDF address from the company document, sale year, upper-cased abbreviated
            // month, two-digit day and OurNumberWithDV; a sale on the 5th gives a day segment of
            // 05. CreatedAtSale.Value throws when the sale date is null.
            url = $"{ EndPoint.Out  }/clients/{ Session.Company.Document}/bankslip/{ _entity.CreatedAtSale.Value.Year }/{ _entity.CreatedAtSale.Value.GetNameMonthAbbreviate().ToUpper() }/{  _entity.CreatedAtSale.Value:dd}/{ _entity.OurNumberWithDV }.pdf";
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var popuCancelBankSlip = new PopUpCancelBankSlip(_entity.BankSlipId)
            {
            };
            // Subscribed before the push so the popup's result reaches CallbackCancelBankSlip.
            popuCancelBankSlip.CallbackCancelBankSlip += CallbackCancelBankSlip;

            await PopupNavigation.Instance.PushAsync(popuCancelBankSlip);
        }

        private async void CallbackCancelBankSlip(object sender, BankSlip e)
        {
            // Only the status on _entity is set here; after that the topmost popup is closed and
            // the caller is notified.
            _entity.BankSlipStatus = EBankSlipStatus.Canceled;

            await PopupNavigation.Instance.PopAsync();
            CallbackBankSlipDetail?.Invoke(this, _entity);
        }

        private async void TapGestureRecognizerSendMail_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The mail request is keyed by the sale id rather than the slip id.
            await _sendMailAPI.Send($"{EndPoint.BankSlipSendMailBySaleId}?saleId={_entity.SaleId}");
        }

        private async void TapGestureRecognizerManualPaid_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var popUpConfirm = new Global.PopUpConfirm($"Confirma a baixa manual do boleto { _entity.OurNumberWithDV }?", true, "Aviso: Essa operação não poderá ser desfeita.");
            // The user's answer arrives in CallbackEventHandlerConfirm as a bool.
            popUpConfirm.CallbackEventHandlerConfirm += CallbackEventHandlerConfirm;

            await PopupNavigation.Instance.PushAsync(popUpConfirm);
        }

        private async void CallbackEventHandlerConfirm(object sender, bool e)
        {
            // A false answer means the user declined, and nothing else happens.
            if (e)
            {
                var zapResponse = await _serviceBankSlipHistoryApi.UpdateManualPaid(_entity.BankSlipId);
                if (zapResponse.Success)
                {
                    await _messages.Show("Baixa manual realizada com sucesso", true, ETypeAlert.Success, 1);

                    // The status changes only after the service reports success, and the caller is
                    // then notified with the updated slip.
                    _entity.BankSlipStatusPayment = EBankSlipStatusPayment.ManualPaid;

                    CallbackBankSlipDetail?.Invoke(this, _entity);
                }
                else
                {
                    // All error messages are joined into one alert; errors "A" and "B" show as "A
                    // / B".
                    await _messages.Show(string.Join(" / ", zapResponse.Errors.Select(ew => ew)), true, ETypeAlert.Error);
                }
            }
        }

        private async void TapGestureRecognizerDownload_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Rebuilds the same address as url at tap time and opens it in the system handler for
            // the link.
            string endpoint = $"clients/{ Session.Company.Document }/bankslip/{ _entity.CreatedAtSale.Value.Year }/{ _entity.CreatedAtSale.Value.GetNameMonthAbbreviate().ToUpper() }/{ _entity.CreatedAtSale:dd}";
            string baseUrl = $"{EndPoint.Out}/{ endpoint }/{ _entity.OurNumberWithDV }.pdf";

            await Launcher.OpenAsync(baseUrl);
        }

        private async void TapGestureRecognizerPrint_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // With no printer selected, only the printer picker opens and printing stops; the user
            // must tap again after choosing one.
            if (Session.ParametersMobile.IsPrinterSelected == false)
            {
                await PopupNavigation.Instance.PushAsync(new Printers());
                return;
            }

            var response = await _serviceBankSlipHistoryApi.GetToPrint(_entity.BankSlipId);
            // Printing runs only when GetToPrint returns true.
            if (response)
                await PrintBankSlip.Print();
        }

        protected async void TapGestureRecognizerShareBankSlip_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The loading image doubles as a busy flag, so taps made while a share is running are
            // ignored.
            if (ImageLoadingImageShare.IsVisible)
                return;

            await Task.Delay(250);

            ImageLoadingImageShare.IsVisible = true;
            LabelShare.IsVisible = false;

            if (Session.Dashboard.MobileDataOn)
            {
                try
                {
                    // Session.BankSlipView is set to this slip before its PDF is fetched from the
                    // service.
                    Session.BankSlipView = _entity;

                    var fileView = await _serviceBankSlipHistoryApi.GetPDF(_entity.BankSlipId);

                    await Share.RequestAsync(
                        new ShareFileRequest
                        {
                            Title = "Segue boleto(s)",
                            File = new ShareFile(fileView.FullPath, "application/pdf")
                        });
                }
                catch (Exception ex)
                {
                    // Any failure in fetching or sharing ends here with a generic message.
                    await _messages.Show("Não foi possível compartilhar. Tente novamente.", true, ETypeAlert.Error);
                }
            }
            else
            {
                try
                {
                    // The print task is awaited, so the share reads the first entry of
                    // Session.File after this slip's PDF is generated. An empty list ends in the
                    // catch below.
                    Task printTask = PrintBankSlip.Print(null, true);
                    await printTask;

                    await Share.RequestAsync(
                        new ShareFileRequest
                        {
                            Title = "Segue boleto(s)",
                            File = new ShareFile(Session.File.FirstOrDefault().FullPath, "application/pdf")
                        });
                }
                catch (Exception ex)
                {
                    await _messages.Show("Não foi possível compartilhar. Tente novamente.", true, ETypeAlert.Error);
                }
            }

            // Both branches swallow their exceptions, so the label always comes back and the
            // loader is always hidden once the share ends.
            LabelShare.IsVisible = true;
            ImageLoadingImageShare.IsVisible = false;
        }

        private async void TapGestureRecognizerSendMessage_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                // Prefixes the +55 country code to the stored number; a CellPhone of 11999998888
                // gives phone=+5511999998888. A launch failure shows an error alert.
                await Launcher.OpenAsync(new Uri($"whatsapp://send?phone=+55{ _entity.CellPhone}"));
            }
            catch (Exception ex)
            {
                await _messages.Show("Não foi possível enviar mensagem. Tente novamente", true, ETypeAlert.Error);
            }
        }

        private async void TapGestureRecognizerDialer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // PhoneDialer.Open is synchronous, so its exceptions are caught here directly.
                PhoneDialer.Open(_entity.CellPhone);
            }
            catch (Exception)
            {
                await _messages.Show("Não é possível ligar. Tente novamente.", true, ETypeAlert.Error);
            }
        }

        private async void TapGestureRecognizerNaviagation_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The address goes into the geo query exactly as stored, and a launch failure
                // shows an error alert.
                await Launcher.OpenAsync($"geo://?q={ _entity.Address }");
            }
            catch (Exception)
            {
                await _messages.Show("Não é possível iniciar a navegação até o endereço.", true, ETypeAlert.Error);
            }
        }
    }
}
