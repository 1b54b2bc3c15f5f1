/*
 * Applies the result of an NF-e issuance to the sale in Session.SaleCurrent and updates this
 * popup's controls to match. The loading image is replaced by the completion image first, so the
 * wait indicator ends even when the result is null. An authorized result copies the tax totals
 * into the sale and switches the NF-e area from its generate action to share and print actions.
 * Any other status shows the returned message in the error panel.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model;
using _belleno.Model.Fiscal.Resume;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using System.Net.Http;


namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpOptionsSaleComplete : ViewBasePopUp
    {
        private async void ApplyFiscalInvoiceResult(FiscalInvoiceView _resultNF)
        {
            ImageImageCompleteNFe.IsVisible = true;
            ImageLoadingImageCompleteNFe.IsVisible = false;

            // This is set before the null check, so the flag is raised even when no result
            // arrived.
            _reloadOrigin = true;

            // With a null result, only the image swap and the flag happen. The sale is left
            // unchanged and no message is shown.
            if (_resultNF != null)
            {
                // These six fields are copied for every status, so a rejected invoice still leaves
                // its status and message on the sale.
                Session.SaleCurrent.FiscalInvoice.KeyAccess = _resultNF.KeyAccess;
                Session.SaleCurrent.FiscalInvoice.FiscalInvoiceStatus = _resultNF.FiscalInvoiceStatus;
                Session.SaleCurrent.FiscalInvoice.Number = _resultNF.Number;
                Session.SaleCurrent.FiscalInvoice.DateProtocol = _resultNF.DateProtocol;
                Session.SaleCurrent.FiscalInvoice.ProtocolNumber = _resultNF.ProtocolNumber;
                Session.SaleCurrent.FiscalInvoice.MessageResult = _resultNF.MessageResult;

                if (_resultNF.FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice)
                {
                    // The remaining sale fields and controls are updated only after the Show task
                    // completes.
                    await _messages.Show(string.Format("NF-e {0} - {1} autorizada com sucesso", _resultNF.Number, _resultNF.Client), true, ETypeAlert.Success);

                    Session.SaleCurrent.FiscalInvoiceGenerated = true;
                    Session.SaleCurrent.OtherValues = _resultNF.OtherValues;
                    Session.SaleCurrent.FiscalInvoiceNumber = _resultNF.Number;
                    Session.SaleCurrent.FiscalInvoice.ValueBaseICMS = _resultNF.ValueBaseICMS;
                    Session.SaleCurrent.FiscalInvoice.ValueICMS = _resultNF.ValueICMS;
                    Session.SaleCurrent.FiscalInvoice.ValueST = _resultNF.ValueST;
                    Session.SaleCurrent.FiscalInvoice.ValueBaseST = _resultNF.ValueBaseST;

                    // FiscalInvoiceGenerated was just set true, so each conditional below takes
                    // its generated branch. The label reads, for example, "NF-e 1234", and the
                    // frame uses the primary color.
                    StackLayoutNFe.IsEnabled = !Session.SaleCurrent.FiscalInvoiceGenerated;
                    StackLayoutNFe.Opacity = Session.SaleCurrent.OpacityGenerateFiscalInvoicePrint;
                    StackLayoutNFeShare.IsVisible = Session.SaleCurrent.FiscalInvoiceGenerated;
                    StackLayoutNFeShare.Opacity = Session.SaleCurrent.OpacityGerarBankSlipSaleCompleted;
                    StackLayoutNFePrint.IsVisible = Session.SaleCurrent.FiscalInvoiceGenerated;
                    StackLayoutNFePrint.Opacity = Session.SaleCurrent.OpacityGerarBankSlipSaleCompleted;
                    LabelCurvedCornersNFe.Text = Session.SaleCurrent.FiscalInvoiceGenerated ? string.Format("NF-e {0}", _resultNF.Number) : "Gerar";
                    FrameLabelCurvedCornersNFe.BackgroundColor = Session.SaleCurrent.FiscalInvoiceGenerated ? ColorsApp.PrimaryColorApp : ColorsApp.BellAlert;
                }
                else
                {
                    // The NF-e buttons are left as they were, while FiscalInvoiceGenerated is
                    // still set true.
                    Session.SaleCurrent.FiscalInvoiceStatus = _resultNF.FiscalInvoiceStatus;
                    Session.SaleCurrent.FiscalInvoiceGenerated = true;
                    LabelErrorFiscalInvoice.Text = string.Concat("Erro gerar NF-e - ", _resultNF.MessageResult);
                    StackLayoutErrorFiscalInvoice.IsVisible = true;
                }

                _reloadOrigin = true;
            }
        }
    }
}
