/*
 * Shows a popup for entering the quantity, price and discount of one product in the current sale,
 * bound to the Product passed in. Confirming checks the quantity and the price limits, builds a
 * SaleItem and runs its validator. It then writes the entries back to the matching product in
 * Session.Product and replaces that product's item in Session.SaleCurrent, recalculates totals and
 * closes. Deleting removes the item, clears the product's sale flags, calls the repository stock
 * update and recalculates. Every close raises CallbackEventItemInSaleProduct.
 */
namespace _belleno.View.Commercial;

using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Commercial;
using _belleno.Repository;
using global::FluentValidation.Results;
using global::Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PopUpProduct : ViewBasePopUp
{
    #region Propriedades Privadas
    private bool _isOriginResume;
    /// <summary>
    /// Quantity the product had when the popup opened; it is sent as QuantityOrigin on both the
    /// sale item and its nested product.
    /// </summary>
    private decimal _quantityBackup;
    #endregion

    #region Construtores de Objeto Padrão
    public PopUpProduct(Product product, bool IsOriginResume = false)
    {
        InitializeComponent();

        _isOriginResume = IsOriginResume;
        _quantityBackup = product.Quantity;

        BindingContext = product;

        // A zero quantity shows an empty entry rather than a zero the user would have to delete
        // first.
        if(product.Quantity == 0)
        {
            EntryQuantity.Text = string.Empty;
        }
        else
        {
            // Fractioned products show QuantityEntry as it is; others show the opening quantity
            // padded to at least two digits, so 5 appears as "05".
            EntryQuantity.Text = product.IsFractioned ? product.QuantityEntry.ToString() : $"{_quantityBackup:00}";
        }

        RadioButtonPercentDiscount.IsChecked = product.IsPercentDiscount;
        RadioButtonRealDiscount.IsChecked = !RadioButtonPercentDiscount.IsChecked;

        // Focus is set on Appearing rather than in the constructor, and the cursor goes after the
        // existing text so typing appends to it.
        Appearing += (sender, e) =>
        {
            EntryQuantity.Focus();
            EntryQuantity.CursorPosition = EntryQuantity.Text.Length;
        };
    }
    #endregion

    #region Manipular Eventos
    private async void TapGestureRecognizerAddProduct_Clicked(object sender, EventArgs e)
    {
        await _animation.AnimateAsync(sender);

        var _product = BindingContext as Product;

        // Checks the product's Quantity, not the quantity typed into the entry.
        if(_product.Quantity == 0)
        {
            await _messages.Show("Informe a quantidade antes de prosseguir", true, ETypeAlert.Error);
            return;
        }

        SaleItem _saleItem = new SaleItem
        {
            SaleId = Session.SaleCurrent.SaleId,
            ProductId = _product.ProductId,
            PriceSold = _product.PriceEntry,
            PriceSoldWithDiscount = _product.PriceSoldWithDiscount,
            Quantity = _product.QuantityEntry,
            IsPercentDiscount = _product.IsPercentDiscount,
            PercentDiscount = _product.PercentDiscountEntry,
            Observation = _product.Observation,
            PurchasePrice = _product.PurchasePrice,
            QuantityOrigin = _quantityBackup,
            PercentPaymentCommission = _product.PercentPaymentCommission,
            Product =
            {
                Name = _product.Name,
                Brand = _product.Brand,
                TypeUnit = _product.TypeUnit,
                TypeUnitDescription = _product.TypeUnitDescription,
                IsFractioned = _product.IsFractioned,
                QuantityOrigin = _quantityBackup,
                TypeProduct = _product.TypeProduct
            }
        };

        // A limit of zero or less disables that check; these two checks compare the entered unit
        // price before any discount.
        if(_product.PriceMin > 0 && _product.PriceEntry < _product.PriceMin)
        {
            await _messages.Show($"Valor de venda não pode ser menor que {_product.PriceMin.FormatBRLNoSign()}, valor mínimo permitido", true, ETypeAlert.Error);
            return;
        }

        if(_product.PriceMax > 0 && _product.PriceEntry > _product.PriceMax)
        {
            await _messages.Show($"Valor de venda não pode ser maior que {_product.PriceMax.FormatBRLNoSign()}, valor máximo permitido", true, ETypeAlert.Error);
            return;
        }

        // Rechecks the unit price after discount: a PriceSoldWithDiscount of 90 over a Quantity of
        // 2 gives 45, which fails a PriceMin of 50 even when PriceEntry is 60.
        if(_product.PriceMin > 0)
        {              
            var _priceMin = _saleItem.PriceSoldWithDiscount / _saleItem.Quantity;
            if(_priceMin < _product.PriceMin)
            {
                await _messages.Show($"Valor de venda não pode ser menor que {_product.PriceMin.FormatBRLNoSign()}, valor mínimo permitido. Verifique o valor e descontos aplicados", true, ETypeAlert.Error);
                return;
            }
        }

        if(_product.PriceMax > 0)
        {  
            var _priceMax = _saleItem.PriceSoldWithDiscount / _saleItem.Quantity;

            if(_priceMax > _product.PriceMax)
            {
                await _messages.Show($"Valor de venda não pode ser maior que {_product.PriceMax.FormatBRLNoSign()}, valor máximo permitido", true, ETypeAlert.Error);
                return;
            }
        }

        SaleItemFluentValidation _validator = new SaleItemFluentValidation();
        ValidationResult _resultValidate = _validator.Validate(_saleItem);

        if(_resultValidate.IsValid)
        {
            // The session product is updated only after validation passes, and each assignment
            // looks it up again by ProductId.
            Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).QuantityEntry = _saleItem.Quantity;
            Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).PriceEntry = _saleItem.PriceSold;
            Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).PercentDiscount = _saleItem.PercentDiscount;
            Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).IsPercentDiscount = _saleItem.IsPercentDiscount;
            Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).InSale = true;

            // Removing before adding keeps at most one item per product in the sale, so editing a
            // product again replaces its item rather than adding a second one.
            Session.SaleCurrent.SaleItem.RemoveAll(ew => ew.ProductId == _product.ProductId);
            Session.SaleCurrent.SaleItem.Add(_saleItem);
            // Totals are recomputed after every change to the item list.
            Session.SaleCurrent.SetCalculate();

            await PopupNavigation.Instance.PopAsync();
        }
        else
        {
            // All validator messages are shown together, and the popup stays open so the user can
            // correct the entries.
            await _messages.Show(_resultValidate.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error);
        }
    }
    private async void TapGestureRecognizerDeleteProductSale_Clicked(object sender, EventArgs e)
    {
        var _product = BindingContext as Product;

        await PopupNavigation.Instance.PopAsync();

        // The sale item is removed and the product's InSale and QuantityEntry are reset, so it no
        // longer appears as part of the sale.
        Session.SaleCurrent.SaleItem.RemoveAll(ew => ew.ProductId == _product.ProductId);
        Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).InSale = false;
        Session.Product.FirstOrDefault(ew => ew.ProductId == _product.ProductId).QuantityEntry = 0;

        RepositoryProduct _repositoryProduct = new();
        // Passes the bound product's Quantity and a true flag; what the stock change does is
        // defined in RepositoryProduct.
        _repositoryProduct.UpdateStockSale(_product.ProductId, _product.Quantity, true);

        Session.SaleCurrent.SetCalculate();
    }
    private void TapGestureRecognizerPercentage_Tapped(object sender, EventArgs e)
    {
        RadioButtonPercentDiscount.IsChecked = true;
    }
    private void TapGestureRecognizerRealDiscount_Tapped(object sender, EventArgs e)
    {
        RadioButtonRealDiscount.IsChecked = true;
    }
    protected override void OnDisappearing()
    {
        // Raised with null event args on every disappearance, whether the popup closed after
        // adding, after deleting or by being dismissed.
        CallbackEventItemInSaleProduct?.Invoke(this, null);
        base.OnDisappearing();
    }
    #endregion
    public event EventHandler CallbackEventItemInSaleProduct;
}
