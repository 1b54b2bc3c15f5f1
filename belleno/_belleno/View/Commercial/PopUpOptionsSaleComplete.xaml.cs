using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Fiscal;
using _belleno.Model.Fiscal.Resume;
using _belleno.Print;
using _belleno.View.Administration;
using _belleno.View.Financial;
using _belleno.View.Fiscal;
using _belleno.View.Global;
using Xamarin.Essentials;
using _belleno.Repository;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    public partial class PopUpOptionsSaleComplete
    {
        #region Fields

        /// <summary>
        /// True when the sale came from the sales history: edit and convert reload it from the
        /// server first.
        /// </summary>
        private bool _fromHistory;

        /// <summary>
        /// Set when something on this popup changed the sale (NF-e, bank slip), so the list that
        /// opened it reloads when it closes.
        /// </summary>
        private bool _reloadOrigin;

        public event EventHandler CallbackEventHandlerPopUpOptionsSaleComplete;

        #endregion

        #region Constructor

        public PopUpOptionsSaleComplete(bool fromHistory)
        {
            InitializeComponent();

            _fromHistory = fromHistory;

            BindingContext = Session.SaleCurrent;

            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;

            // NF-e is offered only to companies that issue it, and never for a budget. Once issued,
            // the generate area is disabled and share and print are shown instead.
            StackLayoutNFe.IsVisible = Session.Company.EnableFiscalInvoice && !Session.SaleCurrent.TypeSale.IsBudget;
            StackLayoutNFe.IsEnabled = !Session.SaleCurrent.FiscalInvoiceGenerated;
            StackLayoutNFe.Opacity = Session.SaleCurrent.OpacityGenerateFiscalInvoicePrint;
            StackLayoutNFeShare.IsVisible = StackLayoutNFe.IsVisible && Session.SaleCurrent.FiscalInvoiceGenerated;
            StackLayoutNFePrint.IsVisible = StackLayoutNFeShare.IsVisible;
            LabelCurvedCornersNFe.Text = Session.SaleCurrent.FiscalInvoiceGenerated ? string.Format("NF-e {0}", Session.SaleCurrent.FiscalInvoiceNumber) : "Gerar";
            FrameLabelCurvedCornersNFe.BackgroundColor = Session.SaleCurrent.FiscalInvoiceGenerated ? ColorsApp.PrimaryColorApp : ColorsApp.BellAlert;
        }

        #endregion

        #region Loading...

        /// <summary>
        /// Reopens a finished order for editing, or with convertToSale turns it into a "VENDA"
        /// sale, then opens the summary modal. Each early return restores the spinner icon it
        /// swapped.
        /// </summary>
        private async void EditOrConvertToSale(bool convertToSale = false)
        {
            try
            {
                if (!(Session.ApplicationUser.AllowAlterSaleAfterSended))
                {
                    await _messages.Show("Você não tem permissão para editar ou converter lançamento. Contate o administrador da sua empresa", true);
                    return;
                }

                if (convertToSale)
                {
                    ImageLoadingImageConvertToSale.IsVisible = true;
                    ImageConvertToSale.IsVisible = false;
                }
                else
                {
                    ImageLoadingImageEdit22.IsVisible = true;
                    ImageImageEdit22.IsVisible = false;
                }

                Session.SaleCurrent.Saved = true;
                Session.SaleCurrent.New = false;

                if (_fromHistory)
                {
                    var history = new ServiceSaleHistoryApi(null);

                    // This replaces the whole session sale with the history copy, so the Saved and
                    // New flags set just above belong to the replaced object, not this one.
                    Session.SaleCurrent = await history.GetDetail(Session.SaleCurrent.SaleId);

                    // The loaded items are kept as the backup list before they are edited, so the
                    // save puts their stock back before taking the new quantities out.
                    Session.SaleCurrent.SaleItemBackup = Session.SaleCurrent.SaleItem;

                    Session.SaleCurrent.FormPaymentName = Session.SaleCurrent.FormPayment.Name;
                    Session.SaleCurrent.TypeSaleId = Session.SaleCurrent.TypeSale.TypeSaleId;
                    Session.SaleCurrent.TypeSale = Session.SaleCurrent.TypeSale;

                    // The bank slip and invoice checks only run for orders reopened from history.
                    // They restore only the edit icon, even when convert was tapped.
                    if (Session.SaleCurrent.BankSlipGeneratedAndPaid)
                    {
                        await _messages.Show("Venda com boleto(s) gerado(s) e pago(s). Não é permitido alteração. Utilizei a opção visualizar ou cancele o pedido no financeiro e gere um novo caso mantenha opção de boleto", true);
                        ImageImageEdit22.IsVisible = true;
                        ImageLoadingImageEdit22.IsVisible = false;
                        return;
                    }

                    if (Session.SaleCurrent.FiscalInvoiceGenerated)
                    {
                        await _messages.Show("Venda com NF-e emitida e autorizada. Não é permitido alteração. Utilizei a opção visualizar", true);
                        ImageImageEdit22.IsVisible = true;
                        ImageLoadingImageEdit22.IsVisible = false;
                        return;
                    }
                }
                else
                {
                    Session.SaleCurrent.TypeSaleId = Session.SaleCurrent.TypeSale.TypeSaleId;
                    // A sale saved on this device: what its items took out of stock is the backup.
                    Session.SaleCurrent.SaleItem.ForEach(ew => ew.QuantityOrigin = ew.Quantity);
                    Session.SaleCurrent.SaleItemBackup = Session.SaleCurrent.SaleItem;
                }

                // The flag passed in is true only when every item's product is still active. An
                // order with one inactive product, such as items {active, inactive}, passes false.
                Session.LoadDefaultProductsForSale(!Session.SaleCurrent.SaleItem.Any(ew => !ew.Product.Active));

                if (convertToSale)
                {
                    var repositoryTypeSale = new Repository<TypeSale>();
                    var types = repositoryTypeSale.GetAll();
                    // The sale type is matched by its name "VENDA", ignoring case, as when a sale
                    // starts. If no type has that name, retail is null and the next line throws
                    // into the catch.
                    var retail = types.FirstOrDefault(ew => ew.Name.ToUpper() == "VENDA");

                    Session.SaleCurrent.TypeSaleId = retail.TypeSaleId;
                    Session.SaleCurrent.TypeSale = retail;
                    Session.SaleCurrent.ConvertedToSale = true;
                    // A budget took nothing out of stock, so there is nothing to put back.
                    Session.SaleCurrent.SaleItemBackup = new System.Collections.Generic.List<SaleItem>();
                }

                foreach (var item in Session.SaleCurrent.SaleItem)
                {
                    // Every field is copied onto the session product with the same ProductId.
                    // LoadDefaultProductsForSale must run first so that list holds each item's
                    // product; a missing one makes FirstOrDefault return null and lands in the
                    // catch.
                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).PriceEntry = item.PriceSold;
                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).Price = item.PriceSold;
                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).PercentDiscountEntry = item.PercentDiscount;
                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).IsPercentDiscount = item.IsPercentDiscount;

                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).InSale = true;
                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).QuantityEntry = item.Quantity;
                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).Quantity = item.Quantity;
                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).QuantityOrigin = item.Quantity;

                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).PurchasePrice = item.PurchasePrice;
                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).PurchasePriceEntry = item.PurchasePrice;

                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).TypeUnit = item.Product.TypeUnit;
                    Session.Product.FirstOrDefault(ew => ew.ProductId == item.ProductId).IsFractioned = item.Product.IsFractioned;
                }

                // Saves the discounted final total as it stood before editing, so later changes
                // can be compared against it.
                Session.SaleCurrent.ValueFinalSaleBackup = Session.SaleCurrent.ValueFinalSaleWithDiscount;

                await Navigation.PushModalAsync(new SaleFlowResume(Session.Dashboard.MobileDataOn));

                // Closes this popup only after the summary modal has been pushed, and only if a
                // popup is still on the stack.
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

                if (convertToSale)
                {
                    ImageConvertToSale.IsVisible = true;
                    ImageLoadingImageConvertToSale.IsVisible = false;
                }
                else
                {
                    ImageImageEdit22.IsVisible = true;
                    ImageLoadingImageEdit22.IsVisible = false;
                }
            }
            catch
            {
                await _messages.Show("Ocorreu um erro ao tentar converter. Feche o aplicativo, abra e tente novamente", true);
                ImageImageEdit22.IsVisible = true;
                ImageLoadingImageEdit22.IsVisible = false;
            }
        }

        #endregion

        #region Events

        private async void TapGestureRecognizerPrintNFSe_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            if (!Session.ParametersMobile.IsPrinterSelected)
            {
                await PopupNavigation.Instance.PushAsync(new Printers());
                return;
            }

            // The printer reads the NF-e data of the sale from the server copy.
            await PrintFiscalInvoice.Print(await new ServiceFiscalInvoiceHistoryApi(null).GetToPrint(Session.SaleCurrent.SaleId));
        }

        private async void TapGestureRecognizerShareNFSe_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            try
            {
                var pdf = await new ServiceFiscalInvoiceHistoryApi(null).GetPDFBySaleId(Session.SaleCurrent.SaleId);

                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = "Segue NF-e",
                    File = new ShareFile(pdf.FullPath, "application/pdf")
                });
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível compartilhar. Tente novamente.", true, ETypeAlert.Error);
            }
        }

        private async void TapGestureRecognizerNFe_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            ImageImageCompleteNFe.IsVisible = false;
            ImageLoadingImageCompleteNFe.IsVisible = true;

            // Builds the sale's NF-e (number, key, ICMS) and opens the popup for the freight.
            await PopUpFiscalInvoiceGenerate.Open(ApplyFiscalInvoiceResult);
        }

        private async void TapGestureRecognizerView_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PushAsync(new PopUpSaleDetail(Session.SaleCurrent, _fromHistory));
        }

        private async void TapGestureRecognizerPrint_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            if (!Session.ParametersMobile.IsPrinterSelected)
            {
                await PopupNavigation.Instance.PushAsync(new Printers());
                return;
            }

            var sale = await LoadSaleToPrint();

            if (sale != null)
                await PrintSimpleSale.Print(sale);
        }

        private async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var sale = await LoadSaleToPrint();

            if (sale == null)
                return;

            try
            {
                // The slip is drawn as for printing and saved as a PDF in Session.File.
                await PrintSimpleSale.Print(sale, true);

                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = $"Segue {sale.TypeSale.NameLowerCase} {sale.NumberDetail}",
                    File = new ShareFile(Session.File.FirstOrDefault().FullPath, "application/pdf")
                });
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível compartilhar. Tente novamente.", true, ETypeAlert.Error);
            }
        }

        /// <summary>
        /// A sale from the history list carries no items, so the full sale is read from the server
        /// before it is printed; null when that fails.
        /// </summary>
        private async System.Threading.Tasks.Task<Sale> LoadSaleToPrint()
        {
            if (!_fromHistory)
                return Session.SaleCurrent;

            var sale = await new ServiceSaleHistoryApi(null).GetDetail(Session.SaleCurrent.SaleId);

            if (sale.Errors.Any())
            {
                await _messages.Show(sale.Errors.FirstOrDefault(), true, ETypeAlert.Error);
                return null;
            }

            return sale;
        }

        private async void TapGestureRecognizerSendMail_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PushAsync(new PopUpSendMailSaleFiscalInvoice());
        }

        private async void TapGestureRecognizerBankSlip_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Slips already generated are printed or shared; otherwise they are generated after
            // interest and due dates are set.
            if (Session.SaleCurrent.BankSlipGenerated)
            {
                await PopupNavigation.Instance.PushAsync(new PopUpBankSlipPrintAndShare(true, _fromHistory));
                return;
            }

            // The popup edits the slips of the sale's payment condition, so they are generated
            // first, with the company's default terms.
            Session.LoadDefaultValuesForGenerateBankSlip();
            if (!await new ServiceBankSlip().Generate())
            {
                await _messages.Show("Não foi possível gerar o(s) boletos. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error);
                return;
            }

            var popUp = new PopUpBankSlipInterestAndEditDueDate();
            popUp.CallbackEventBankSlipInterestAndEditDueDate += CallbackEventBankSlipInterestAndEditDueDate;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventBankSlipInterestAndEditDueDate(object sender, bool e)
        {
            _reloadOrigin = _reloadOrigin || e;
        }

        private void TapGestureRecognizerEdit_Tapped(object sender, EventArgs e)
        {
            EditOrConvertToSale(false);
        }

        private void TapGestureRecognizerConvertToSale_Tapped(object sender, EventArgs e)
        {
            EditOrConvertToSale(true);
        }

        /// <summary>
        /// After a sale just saved in the flow, closing goes back to the main page (the flow pages
        /// are dropped); from a list it only closes, and the list reloads when the sale changed.
        /// </summary>
        private async void TapGestureRecognizerClose_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            if (Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is SaleFlowResume)
            {
                await PopupNavigation.Instance.PopAllAsync();
                Application.Current.MainPage = new MainPage(EDirectTo.Main, false);
                return;
            }

            await PopupNavigation.Instance.PopAsync();

            if (_reloadOrigin)
                CallbackEventHandlerPopUpOptionsSaleComplete?.Invoke(this, null);
        }

        #endregion
    }
}
