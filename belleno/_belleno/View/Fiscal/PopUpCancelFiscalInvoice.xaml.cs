/*
 * Collects a cancellation reason for a sale's fiscal invoice (NF-e, or NFS-e when the constructor
 * flag is set), sends it to the invoice history service and reports the outcome. The confirm frame
 * unlocks only once the reason reaches 15 characters. A loading popup covers the request and is
 * removed before any message appears. When the cancellation succeeds and the checkbox is ticked,
 * the sale itself is also cancelled through the session's SaleCurrent. Finally, subscribers
 * receive the returned invoice.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using static _belleno.Common.Session;
using _belleno.Model.Fiscal;
using _belleno.Service;
using _belleno.View.Common;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpCancelFiscal : ViewBasePopUp
    {
        private Guid _saleId;
        private bool _nfse;
        private ServiceFiscalInvoiceHistoryApi _serviceApi = new ServiceFiscalInvoiceHistoryApi();
        private string _originTitle = "NF-e";
        /// <summary>
        /// Raised with the service's returned invoice whenever it carries no errors, including when
        /// the cancellation was not homologated; it is not raised on errors.
        /// </summary>
        public EventHandler<FiscalInvoice> CallbackEventHandlerCancelFiscal;
        

        public PopUpCancelFiscal(Guid saleId, bool nfse = false)
        {
            InitializeComponent();

            this._saleId = saleId;
            this._nfse = nfse;
            _originTitle = nfse ? "NFS-e" : "NF-e";
            LabelReason.Text = $"Para cancelar a {_originTitle} informe o motivo";
            StacklayoutPopUp.WidthRequest = DataDeviceAndApp.screenWidth - 30;
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // This loading popup is the top of the popup stack, so the PopAsync calls in both
            // result branches remove it and leave this dialog open beneath.
            await PopupNavigation.Instance.PushAsync(new Loading());
            // Sent as JSON shaped { id, data: { reason } }, with the sale id standing for the
            // invoice.
            var objSend = new
            {
                id = _saleId,
                data = new
                {
                    reason = EntryReason.Text
                }
            };
            // The same payload goes to the NFS-e or NF-e cancel endpoint, chosen by the
            // constructor flag.
            FiscalInvoice fCancel = _nfse ? await _serviceApi.CancelNFSe(objSend.JsonSerialize()) : await _serviceApi.CancelFiscalInvoice(objSend.JsonSerialize());
            if (!fCancel.Errors.Any())
            {
                await PopupNavigation.Instance.PopAsync();
                // This status means the request was accepted but the tax authority did not
                // homologate it, so a warning is shown and the sale is left alone.
                if (fCancel.FiscalInvoiceStatus == EFiscalInvoiceStatus.CancelamentoDeNFeNaoHomologado)
                {
                    await _messages.Show($"{_originTitle} não cancelada. Verifique o status da {_originTitle}", true, ETypeAlert.Warning);
                }
                else
                {
                    await _messages.Show($"{_originTitle} cancelada", true, ETypeAlert.Success);

                    // The linked order is cancelled only after a successful, homologated invoice
                    // cancellation; a rejected cancellation leaves the order untouched. It is the
                    // invoice's own sale, made current and cancelled as PopUpCancelaSale does: on the
                    // device when the phone holds it, otherwise on the backend with its items' stock
                    // put back.
                    if (CheckBoxCancelSale.IsChecked)
                    {
                        Repository.RepositorySale repositorySale = new Repository.RepositorySale();
                        // A null result means the sale is not stored on this device, so its detail
                        // must come from the backend.
                        if (repositorySale.GetById(_saleId) == null)
                        {
                            ServiceSaleHistoryApi serviceSaleHistoryApi = new ServiceSaleHistoryApi(null);
                            SaleCurrent = await serviceSaleHistoryApi.GetDetail(_saleId);
                            if (SaleCurrent.Errors.Any())
                            {
                                await _messages.Show(SaleCurrent.Errors.FirstOrDefault(), true, ETypeAlert.Error);
                            }
                            else
                            {
                                await serviceSaleHistoryApi.Delete(_saleId);
                                new Repository.RepositoryProduct().UpdateStockSale(SaleCurrent.SaleItem, true);
                            }
                            // SaleCurrent is shared session state; it is cleared only on this
                            // backend path, while the on-device path leaves the loaded sale set.
                            SaleCurrent = null;
                        }
                        else
                        {
                            Service.ServiceSale _service = new Service.ServiceSale();
                            SaleCurrent = repositorySale.GetByIdDetail(_saleId);
                            SaleCurrent.SaleItemBackup = SaleCurrent.SaleItem;
                            _service.UpdateInvoiceOffline(false);
                            await _service.Cancel(_saleId);
                        }
                    }
                }

                CallbackEventHandlerCancelFiscal?.Invoke(this, fCancel);
            }
            else
            {
                await PopupNavigation.Instance.PopAsync();
                await _messages.Show(fCancel.Errors, true, ETypeAlert.Error);
            }
        }

        void EntryReason_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // With 9 characters, the label reads "9/15 (mínimo)" and the frame is disabled at 0.25
            // opacity. With 20 characters, the label stays capped at "15/15 (mínimo)" and the
            // frame is enabled.
            if (e.NewTextValue.Length >= 15)
            {
                LabelCount.Text = "15/15 (mínimo)";
                FrameConfirm.IsEnabled = true;
                FrameConfirm.Opacity = 1;
            }
            else
            {
                LabelCount.Text = $"{e.NewTextValue.Length}/15 (mínimo)";
                FrameConfirm.IsEnabled = false;
                FrameConfirm.Opacity = 0.25;
            }
        }

        void TapGestureRecognizerCheckBoxCancelSale_Tapped(System.Object sender, System.EventArgs e)
        {
            // Lets a tap on the row around the checkbox toggle it as well.
            CheckBoxCancelSale.IsChecked = !CheckBoxCancelSale.IsChecked;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so the dialog cannot be dismissed
            // that way while a request may be running.
            return true;
        }
    }
}
