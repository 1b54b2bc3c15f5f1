/*
 * Shows a popup of sort options for the screen type it is given and reports the user's choice. The
 * constructor picks the option list, marks the entry that matches the field saved in
 * Session.OrderBy, or the entry with an empty FilderOrder when nothing is saved, and binds the
 * list to LW. Tapping an entry stores it in Session.OrderBy, passes it to CallbackEventArgsOrderBy
 * and closes the popup. Cancel passes null instead.
 */
using System;
using _belleno.Common;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Model.Global;
using static _belleno.Common.Enums;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpOrderBy : ViewBasePopUp
    {
        public EventHandler<OrderBy> CallbackEventArgsOrderBy;
        private OrderByView _orderByView = new OrderByView();
        private List<OrderBy> _list = new List<OrderBy>();

        public PopUpOrderBy(ETypeFilter typeFilter)
        {
            InitializeComponent();
            // Must run first, because it replaces the empty starting list that the steps below
            // work on.
            ShowFilters(typeFilter);
            // Clears every mark so that only the entry chosen below stays marked.
            _list.ForEach(ew => { ew.IsOrdened = false;});
           
            // An empty Field means no sort was saved before.
            if (Session.OrderBy.Field != "")
            {
                _list.FirstOrDefault(ew => ew.Field == Session.OrderBy.Field).IsOrdened = true;
                _list.FirstOrDefault(ew => ew.FilderOrder == "").IsOrdenedAZ09 = Session.OrderBy.IsOrdenedAZ09;
            }
            else
                _list.FirstOrDefault(ew => ew.FilderOrder == "").IsOrdened = true;
            LW.ItemsSource = _list;
            this.BindingContext = Session.FiltersView;
        }

        /// <summary>
        /// Any filter type without its own case gets OrderByDefault.
        /// </summary>
        private void ShowFilters(ETypeFilter typeFilter)
        {
            switch (typeFilter)
            {
                case ETypeFilter.SaleHistorySale:
                    _list = _orderByView.OrderBySaleHistory;
                    break;

                case ETypeFilter.ProductToSale:
                    _list = _orderByView.OrderByProductToSale;
                    break;
                case ETypeFilter.Product:
                    _list = _orderByView.OrderByProduct;
                    break;
                case ETypeFilter.FiscalInvoice:
                    _list = _orderByView.OrderByFiscalInvoice;
                    break;
                case ETypeFilter.BanckSlip:
                    _list = _orderByView.OrderByBankSlip;
                    break;
                default:
                    _list = _orderByView.OrderByDefault;
                    break;
            }
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            // The callback and the close wait until the tap animation has finished.
            await _animation.AnimateAsync(sender);
            CallbackEventArgsOrderBy?.Invoke(this, null);
            await PopupNavigation.Instance.PopAsync(true);
            return;
        }


        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as OrderBy;
            
            (sender as ListView).SelectedItem = null;
            // Saving the entry here lets the next opening of this popup mark it again.
            Session.OrderBy = item;
           
            CallbackEventArgsOrderBy?.Invoke(this, item);
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
