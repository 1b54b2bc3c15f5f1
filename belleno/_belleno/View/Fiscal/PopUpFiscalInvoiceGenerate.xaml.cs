/*
 * Lets the user finish and send an NF-e that `Open` has already built from the session's current
 * sale. The popup binds to that sale's fiscal invoice, so the freight and carrier handlers write
 * straight into `Session.SaleCurrent`. The save handler checks the input, stores the referenced
 * access keys and sends the sale by its id. It then updates the stored sequence with the returned
 * number and reports the result through `CallbackEventHandlerFiscalInvoiceGenerate`. Cancelling
 * reports null through the same event, which `Open` forwards to its callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using _belleno.ManagmentFiscalInvoice;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Fiscal;
using _belleno.Model.Fiscal.Resume;
using _belleno.Service;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpFiscalInvoiceGenerate : ViewBasePopUp
    {
        private readonly ServiceFiscalInvoiceHistoryApi _serviceFiscalInvoiceHistoryApi = new ServiceFiscalInvoiceHistoryApi();
        private readonly ServiceParametersFiscalInvoiceFlexDocs _serviceParametersFiscalInvoiceFlexDocs = new ServiceParametersFiscalInvoiceFlexDocs();

        public PopUpFiscalInvoiceGenerate()
        {
            InitializeComponent();
            // The referenced-key section only appears for sales flagged for referenced invoices,
            // and the save handler checks the same flag.
            StackLayoutReference.IsVisible = Session.SaleCurrent.EnableFiscalInvoiceReferenced;
            // Because the binding targets the session's invoice object, edits made in the popup
            // change the shared sale directly.
            BindingContext = Session.SaleCurrent.FiscalInvoice;
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 40;
        }

        /// <summary>
        /// Builds the NF-e of the session's saved sale (next number, access key, ICMS per item) and
        /// opens this popup for the freight and the referenced keys; the send's result, or null when
        /// cancelled, goes to callback. When the NF-e cannot be built, the sale's errors are shown instead
        /// (and callback gets null).
        /// </summary>
        public static async Task Open(Action<FiscalInvoiceView> callback)
        {
            // The items' products (NCM) are looked up in the catalogue, also for a sale opened from the history.
            Session.LoadDefaultProductsForSale(false);

            if (!new GenerateFiscalInvoice().Generate())
            {
                // The callback gets null before the error message is awaited, so the caller learns
                // of the failure right away.
                callback(null);
                await new Messages().Show(Session.SaleCurrent.Errors, true, ETypeAlert.Error);
                return;
            }

            var page = new PopUpFiscalInvoiceGenerate();
            // The event is the only route from the popup back to the caller, for a send result or
            // a cancel.
            page.CallbackEventHandlerFiscalInvoiceGenerate += (sender, e) => callback(e);
            await PopupNavigation.Instance.PushAsync(page);
        }

        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            if (Session.SaleCurrent.EnableFiscalInvoiceReferenced)
            {
                if (String.IsNullOrEmpty(EntryReferenced.Text))
                {
                    await _messages.Show("Informe a chave de acesso da(s) Danfe(s) que está devolvendo", true, ETypeAlert.Error, 1);
                    return;
                }

                // Only the total length of the entry is measured. Two 44-digit keys joined by a
                // comma (89 characters) pass, and "123" fails.
                if (EntryReferenced.Text.Length < 44)
                {
                    var message = new List<string>
                                  {
                                      "Informe a chave de acesso da Danfe que está devolvendo",
                                      "Ela deve conter 44 digitos",
                                      "Para mais de uma danfe, separe por , (virgula)"
                                  };
                    await _messages.Show(message, true, ETypeAlert.Error, 1);
                    return;
                }
            }

            // With "transported" selected, a carrier must have been chosen through the shipping
            // picker.
            if (RadioButtonTransported.IsChecked && Session.SaleCurrent.FiscalInvoice.ShippingTransport == null)
            {
                await _messages.Show("Escolha a transportadora", true, ETypeAlert.Error, 1);
                return;
            }

            // The loading image doubles as a busy flag, so taps made while a send is pending are
            // ignored after validation.
            if (ImageLoading.IsVisible)
                return;

            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            if (Session.SaleCurrent.EnableFiscalInvoiceReferenced)
            {
                var listReferenced = EntryReferenced.Text.SplitToList(',');
                // Clearing first means a retry after a failed send replaces the keys rather than
                // adding them again.
                Session.SaleCurrent.FiscalInvoiceReferenced.Clear();

                foreach (var keyAccess in listReferenced)
                {
                    Session.SaleCurrent.FiscalInvoiceReferenced.Add(new FiscalInvoiceReferenced
                                                                    {
                                                                        KeyAccess = keyAccess,
                                                                        SaleId = Session.SaleCurrent.SaleId
                                                                    });
                }
            }

            var fiscalInvoiceView = await _serviceFiscalInvoiceHistoryApi.Send(Session.SaleCurrent.SaleId, false);

            LabelSave.IsVisible = true;
            ImageLoading.IsVisible = false;

            // On errors the popup stays open with the joined messages, so the user can correct the
            // input and tap again.
            if (fiscalInvoiceView.Errors.Any())
            {
                await _messages.Show(String.Join(",", fiscalInvoiceView.Errors.ToArray()), true, ETypeAlert.Error, 1);
                return;
            }

            // The sequence is advanced whenever the send returns no errors, whether or not the
            // invoice was authorized.
            _serviceParametersFiscalInvoiceFlexDocs.UpdateSequencce(fiscalInvoiceView.Number);

            if (fiscalInvoiceView.FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice)
            {
                // When authorized, the popup closes before the caller is notified.
                Back();
                CallbackEventHandlerFiscalInvoiceGenerate?.Invoke(this, fiscalInvoiceView);
            }
            else
            {
                // When not authorized, the caller gets the result first, then the popup closes and
                // the warning is shown.
                CallbackEventHandlerFiscalInvoiceGenerate?.Invoke(this, fiscalInvoiceView);

                Back();

                var meesage = $"NF-e {fiscalInvoiceView.Number} - {fiscalInvoiceView.Client}  não autorizada. {fiscalInvoiceView.MessageResult}";

                await _messages.Show(meesage, true, ETypeAlert.Warning, 1);

                // The session sale keeps the returned status and is marked as not generated.
                Session.SaleCurrent.FiscalInvoiceStatus = fiscalInvoiceView.FiscalInvoiceStatus;
                Session.SaleCurrent.FiscalInvoiceGenerated = false;
            }
        }

        private void EntryReferenced_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shows the entry's total length against the 44-character minimum, for example
            // "12/mínimo 44".
            LabelCount.Text = $"{e.NewTextValue.Length}/mínimo 44";
        }

        /// <summary>
        /// Raised with the send result, or with null when the user cancels.
        /// </summary>
        public event EventHandler<FiscalInvoiceView> CallbackEventHandlerFiscalInvoiceGenerate;

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so the popup closes only through
            // the save or cancel paths.
            return true;
        }

        private async void TapGestureRecognizerAlterShipping_Tapped(object sender, EventArgs e)
        {
            var popUpSelectClient = new PopUpSelectClient(true, false, "Transportadora");
            popUpSelectClient.CallbackEventHandlerPopUpSelectClient += CallbackEventHandlerPopUpSelectClient;
            await PopupNavigation.Instance.PushAsync(popUpSelectClient);
        }

        private void CallbackEventHandlerPopUpSelectClient(object sender, Client e)
        {
            // Both the client object and its id are stored; the save check at the top reads the
            // object.
            Session.SaleCurrent.FiscalInvoice.ShippingTransport = e;
            Session.SaleCurrent.FiscalInvoice.ShippingTransportId = e.ClientId;
            // Falls back to the legal name when the client has no fantasy name.
            LabelShipping.Text = e.NameFantasy ?? e.Name;
        }

        private void RadioButtonNoApply_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            StackLayoutFreightClient.IsVisible = false;
            Session.SaleCurrent.FiscalInvoice.TypeFreight = ETypeFreight.NoApply;
            // No freight applies, so any earlier freight value is cleared.
            Session.SaleCurrent.FiscalInvoice.ValueFreight = 0;
        }

        private void RadioButtonByIssuer_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            StackLayoutFreightClient.IsVisible = false;
            Session.SaleCurrent.FiscalInvoice.TypeFreight = ETypeFreight.ByIssuer;
            Session.SaleCurrent.FiscalInvoice.ValueFreight = 0;
        }

        private void RadioButtonByRecipient_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            StackLayoutFreightClient.IsVisible = true;
            Session.SaleCurrent.FiscalInvoice.TypeFreight = ETypeFreight.ByRecipient;
            // Freight paid by the recipient takes the sale's delivery fee; a fee of 15 becomes a
            // freight value of 15.
            Session.SaleCurrent.FiscalInvoice.ValueFreight = Session.SaleCurrent.ValueTaxDelivery;
        }

        private void TapGestureRecognizerNoApply_Tapped(object sender, EventArgs e)
        {
            // Tapping the label checks the radio button, which runs its CheckedChanged handler to
            // update the invoice.
            RadioButtonNoApply.IsChecked = true;
        }

        private void TapGestureRecognizerByIssuer_Tapped(object sender, EventArgs e)
        {
            RadioButtonByIssuer.IsChecked = true;
        }

        private void TapGestureRecognizerByRecipient_Tapped(object sender, EventArgs e)
        {
            RadioButtonByRecipient.IsChecked = true;
        }

        private void TapGestureRecognizerTransportOwner_Tapped(object sender, EventArgs e)
        {
            RadioButtonTransportOwner.IsChecked = true;
        }

        private void TapGestureRecognizerTransported_Tapped(object sender, EventArgs e)
        {
            RadioButtonTransported.IsChecked = true;
        }

        private void RadioButtonTransportOwner_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            StackLayoutShipping.IsVisible = false;
            // Choosing own transport drops any carrier picked earlier, so a stale choice is not
            // sent.
            Session.SaleCurrent.FiscalInvoice.ShippingTransport = null;
            Session.SaleCurrent.FiscalInvoice.ShippingTransportId = null;
            LabelShipping.Text = "Selecione a transportadora";
        }

        private void RadioButtonTransported_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            StackLayoutShipping.IsVisible = true;
        }

        private void Back(object sender, EventArgs e)
        {
            // Cancelling reports null to the caller before the popup closes.
            CallbackEventHandlerFiscalInvoiceGenerate?.Invoke(this, null);

            Back();
        }
    }
}
