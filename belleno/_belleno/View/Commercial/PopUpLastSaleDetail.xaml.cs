/*
 * Shows a popup listing the items of a past sale and lets the user copy any of them into the sale
 * currently being built in the session. The constructor joins the session product catalogue with
 * the past sale's items and binds the resulting rows to the list. Tapping a row's add label turns
 * it into a new SaleItem on the current sale, copies its values onto the matching catalogue
 * product and asks the sale to recalculate. Cancel plays an animation on the tapped view and then
 * closes the popup.
 */
using _belleno.Model.Commercial;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpLastSaleDetail : _belleno.Common.ViewBasePopUp
    {
        public PopUpLastSaleDetail(Sale sale)
        {
            InitializeComponent();

            // Inner join, so a sold item whose ProductId is missing from Session.Product gets no
            // row. Each row is a new Product: price, discount, quantity and costs come from the
            // sold item, while name, stock, brand, category and unit come from the catalogue.
            // ChangePermitted comes from the current sale, not the past one.
            var productSelect = (from pr in _belleno.Common.Session.Product
                                 join pe in sale.SaleItem on pr.ProductId equals pe.ProductId
                                 select new Product
                                 {
                                     // Both the display and entry prices take the price the item
                                     // was sold at, so a row added later keeps the old sale's
                                     // price.
                                     Price = pe.PriceSold,
                                     PriceEntry = pe.PriceSold,
                                     IsPercentDiscount = pe.IsPercentDiscount,
                                     PercentDiscount = pe.PercentDiscount,
                                     PercentDiscountEntry = pe.PercentDiscount,
                                     QuantityEntry = pe.Quantity,
                                     Quantity = pe.Quantity,
                                     QuantityOrigin = pe.QuantityOrigin,
                                     Name = pr.Name,
                                     QuantityStock = pr.QuantityStock,
                                     Brand = pr.Brand,
                                     Category = pr.Category,
                                     InSale = pr.InSale,
                                     ProductId = pr.ProductId,
                                     TypeUnit = pr.TypeUnit,
                                     PurchasePrice = pe.PurchasePrice,
                                     PercentPaymentCommission = pe.PercentPaymentCommission,
                                     TypeUnitDescription = pr.TypeUnitDescription,
                                     IsFractioned = pr.IsFractioned,
                                     New = pr.New,
                                     ChangePermitted = _belleno.Common.Session.SaleCurrent.ChangePermitted,
                                 }).ToList();
            // Header fields bind to the Sale itself, while the list shows the joined rows.
            this.BindingContext = sale;
            LW.ItemsSource = productSelect;

            // Popup width is the screen width less 30, e.g. 360 gives 330.
            this.StacklayoutPopUp.WidthRequest = _belleno.Common.Session.DataDeviceAndApp.screenWidth - 30;
        }

        protected async void TapGestureRecognizerCancel_Tapped(System.Object sender, System.EventArgs e)
        {
            // Awaited so the animation finishes before the popup is removed.
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Clearing the selection removes the highlight, so tapping only ever reacts through the
        /// add label.
        /// </summary>
        async void LW_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            (sender as Xamarin.Forms.ListView).SelectedItem = null;
        }

        async void TapGestureRecognizeraAdd_Tapped(System.Object sender, System.EventArgs e)
        {
            // The add label's BindingContext is the Product row it sits in.
            Label senderF = sender as Label;
            Product prod = senderF.BindingContext as Product;

            // A product already in the current sale is refused with a message, so this handler
            // never adds a second entry for a product.
            if (_belleno.Common.Session.SaleCurrent.SaleItem.Where(ew => ew.ProductId == prod.ProductId).Any() == true)
                await _messages.Show("Produto já adicionado");
            else
            {
                prod.InSale = true;
                // The nested Product initializer sets properties on the object the SaleItem
                // already holds, rather than assigning a new one.
                SaleItem saleItens = new SaleItem()
                {
                    SaleId = _belleno.Common.Session.SaleCurrent.SaleId,
                    ProductId = prod.ProductId,
                    PriceSold = prod.Price,
                    PriceSoldWithDiscount = prod.PriceSoldWithDiscount,
                    Quantity = prod.Quantity,
                    IsPercentDiscount = prod.IsPercentDiscount,
                    PercentDiscount = prod.PercentDiscount,
                    PurchasePrice = prod.PurchasePrice,
                    PercentPaymentCommission = prod.PercentPaymentCommission,
                    Product = { Name = prod.Name, Brand = prod.Brand,TypeUnit = prod.TypeUnit,
                        PurchasePrice = prod.PurchasePrice,PercentPaymentCommission = prod.PercentPaymentCommission,
                        InSale = true }
                };

                // Clearing any entry with the same ProductId before adding keeps one SaleItem per
                // product.
                _belleno.Common.Session.SaleCurrent.SaleItem.RemoveAll(ew => ew.ProductId == prod.ProductId);
                _belleno.Common.Session.SaleCurrent.SaleItem.Add(saleItens);

                // Each line looks up the catalogue product again and assumes it exists, copying
                // the row's values so the catalogue reflects the item now in the sale.
                _belleno.Common.Session.Product.Where(ew => ew.ProductId == prod.ProductId).FirstOrDefault().InSale = true;
                _belleno.Common.Session.Product.Where(ew => ew.ProductId == prod.ProductId).FirstOrDefault().PriceEntry = prod.Price;
                _belleno.Common.Session.Product.Where(ew => ew.ProductId == prod.ProductId).FirstOrDefault().Quantity = prod.Quantity;
                _belleno.Common.Session.Product.Where(ew => ew.ProductId == prod.ProductId).FirstOrDefault().QuantityEntry = prod.Quantity;
                _belleno.Common.Session.Product.Where(ew => ew.ProductId == prod.ProductId).FirstOrDefault().PercentDiscount = prod.PercentDiscount;
                _belleno.Common.Session.Product.Where(ew => ew.ProductId == prod.ProductId).FirstOrDefault().PercentDiscountEntry = prod.PercentDiscount;
                _belleno.Common.Session.Product.Where(ew => ew.ProductId == prod.ProductId).FirstOrDefault().PurchasePrice = prod.PurchasePrice;
                _belleno.Common.Session.Product.Where(ew => ew.ProductId == prod.ProductId).FirstOrDefault().PercentPaymentCommission = prod.PercentPaymentCommission;
                // Runs after the item list and catalogue are updated, so the totals include the
                // new item.
                _belleno.Common.Session.SaleCurrent.SetCalculate();                
            }
        }
    }
}
