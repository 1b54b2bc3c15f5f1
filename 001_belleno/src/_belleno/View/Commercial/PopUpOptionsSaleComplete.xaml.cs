using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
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

                    // Offline, the loaded items are kept as the backup list before they are
                    // edited.
                    if (!Session.Dashboard.MobileDataOn)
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
                    Session.SaleCurrent.TypeSaleId = Session.SaleCurrent.TypeSale.TypeSaleId;

                // The flag passed in is true only when every item's product is still active. An
                // order with one inactive product, such as items {active, inactive}, passes false.
                Session.LoadDefaultProductsForSale(!Session.SaleCurrent.SaleItem.Any(ew => !ew.Product.Active));

                if (convertToSale)
                {
                    var repositoryTypeSale = new Repository<TypeSale>();
                    var types = repositoryTypeSale.GetAll();
                    // This matches the sale type by its exact name "VENDA". If no type has that
                    // name, retail is null and the next line throws into the catch.
                    var retail = types.FirstOrDefault(ew => ew.Name == "VENDA");

                    Session.SaleCurrent.TypeSaleId = retail.TypeSaleId;
                    Session.SaleCurrent.TypeSale = retail;
                    Session.SaleCurrent.ConvertedToSale = true;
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

        private void TapGestureRecognizerPrintNFSe_Tapped(object sender, EventArgs e)
        {

        }

        private void TapGestureRecognizerShareNFSe_Tapped(object sender, EventArgs e)
        {

        }

        private async void TapGestureRecognizerPrintSale_Tapped(object sender, EventArgs e) => await Print.PrintSimpleSale.Print();

        private async void TapGestureRecognizerGenerateNFe_Tapped(object sender, EventArgs e) => await Fiscal.PopUpFiscalInvoiceGenerate.Open(GenerateOrViewNFSe);

        #endregion
    }
}
