/*
 * Handles three interactions on the sale-flow product list: choosing a sort order, choosing a
 * product type, and tapping to view the session's items. Sorting reorders whatever LW currently
 * shows, so it also applies to a type-filtered list or to the session items. The type callback
 * stores the choice in _typeProduct and then either reloads every product through LoadProduct or
 * narrows the list through FilterBy. The tap handler switches LW to Session.Product and shows the
 * filter icons, or calls Back when that view is already open.
 */
namespace _belleno.View.Commercial
{
    #region ..Using
    using System;
    using System.Linq;
    using System.Runtime;
    using _belleno.Common;
    using Xamarin.Essentials;
    using _belleno.Model;
    using static _belleno.Common.Enums;
    using _belleno.Model.Global;
    using _belleno.Model.Commercial;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using Xamarin.Forms.Xaml;
    using Rg.Plugins.Popup.Services;
    using _belleno.Model.Commercial.Resume;
    #endregion

    public partial class SaleFlowProduct: ViewBase
    {
        #region ..Metodos Calback

        private void CallbackEventArgsOrderBy(object sender, OrderBy e)
        {
            if (e is null)
                return;

            // An empty key resets the icon colour and leaves the current order as it is; any other
            // key highlights the icon, even one that matches no case below.
            if (string.IsNullOrEmpty(e.FilderOrder))
            {
                this.ImagemOrderBy.TextColor = ColorsApp.LabelHeaderFlow;

                return;
            }
            else
            {
                this.ImagemOrderBy.TextColor = ColorsApp.BellAlert;
            }

            // Each case builds a new ascending ObservableCollection from the list as shown and
            // assigns it back to ItemsSource.
            var colectionProduct = this.LW.ItemsSource as IEnumerable<Product>;

            switch (e.FilderOrder)
            {
                case nameof(Model.Commercial.Product.Name):
                    this.LW.ItemsSource = colectionProduct.OrderBy(ew => ew.Name).ToObservableCollection();
                    break;
                case nameof(Model.Commercial.Product.CreatedAt):
                    this.LW.ItemsSource = colectionProduct.OrderBy(ew => ew.CreatedAt).ToObservableCollection();
                    break;
                case nameof(Model.Commercial.Product.Category):
                    this.LW.ItemsSource = colectionProduct.OrderBy(ew => ew.Category).ToObservableCollection();
                    break;
                case nameof(Model.Commercial.Product.Brand):
                    this.LW.ItemsSource = colectionProduct.OrderBy(ew => ew.Brand).ToObservableCollection();
                    break;
                case nameof(Model.Commercial.Product.Price):
                    this.LW.ItemsSource = colectionProduct.OrderBy(ew => ew.Price).ToObservableCollection();
                    break;
                default:
                    break;
            }
        }

        private void CallbackEventHandlerSelectedTypeProduct(Object sender, TypeProductView e)
        {
            // A null argument and ShowAll are treated alike: the type filter is cleared, the icon
            // is reset and the empty-list message is hidden before all products are reloaded.
            if (e is null || e.ShowAll)
            {
                this.ImageShowTypeProduct.TextColor = ColorsApp.LabelHeaderFlow;

                this.StackLayoutLabelSearchLWEmpty.IsVisible = false;

                this._typeProduct = null;

                this.LoadProduct();
            }
            else
            {
                // The chosen type is kept in _typeProduct, so it persists after this callback
                // returns; FilterBy then narrows the list.
                this._typeProduct = e.TypeProduct;

                this.FilterBy();
            }
        }

        private void TapGestureRecognizerFilteredProducts_Tapped(object sender, EventArgs e)
        {
            //Remove Product Filter
            if (this.ImageShowProductInList.IsVisible)
            {
                Back();

                return;
            }

            this._resume = false;

            //..Ajustar nomes para view
            this.LabelSelectProdutcs.Text = "Itens";

            var colection = Session.Product;
            this.LW.ItemsSource = colection;

            //..Ajustar componentes de visão
            this.LW.IsVisible = colection.Any();
            this.ImageLastSale.IsVisible = true;
            this.ImageFilterCategory.IsVisible = true;
            this.ImagemFilterBrand.IsVisible = true;
            this.ImagemOrderBy.IsVisible = true;
            this.ImageSeach.IsVisible = true;
            this.ImageShowProductInList.IsVisible = true;
            this.ImageShowTypeProduct.IsVisible = true;

            // The list, the empty message and the footer summary all follow the same Any() test,
            // so with zero items only the message shows and with one or more it hides.
            this.StackLayoutLabelSearchLWEmpty.IsVisible = !colection.Any();
            this.LabelLWEmpty.Text = $"Sem itens adicionados";

            this.StackLayoutResumoRodape.IsVisible = colection.Any();
        }

        #endregion
    }
}
