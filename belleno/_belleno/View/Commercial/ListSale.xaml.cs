/*
 * Pages sales from the repository into a list view and lets the user reopen a sale or start a new
 * one through the shared Session. The constructor runs UpdateList once, which appends a page and
 * sets the empty-state views from whether any sale is loaded. A row tap puts that sale into
 * Session.SaleCurrent and opens the options popup, while the new-sale tap puts a fresh Sale there
 * and opens the modal flow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Repository;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace _belleno.View.Commercial
{
    public partial class ListSale : ViewBase
    {
        private ObservableCollection<Sale> _list = new ObservableCollection<Sale>();
        private RepositorySale _repository = new RepositorySale();

        public ListSale()
        {
            InitializeComponent();

            UpdateList();
        }

        #region Events and methods

        private void UpdateList()
        {
            LoadListView();
            _hasData = _list.Any();
            
            LabelSearchLWEmpty.IsVisible = !_hasData;
            FrameEmpty.IsVisible = _hasData;
            LW.IsVisible = _hasData;

            LW.ItemsSource = _list;
        }

        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            
            var obj = (sender as Frame).BindingContext;
            var sale = obj as Sale;

            // The tapped sale is fetched again by SaleId through GetByIdDetail instead of reusing
            // the list's copy.
            var saleSelected = _repository.GetByIdDetail(sale.SaleId);

            saleSelected.Saved = true;
            // Keeps the discounted final value, and below the item list, as backups on the session
            // sale.
            saleSelected.ValueFinalSaleBackup = saleSelected.ValueFinalSaleWithDiscount;

            Session.SaleCurrent = saleSelected;
            
            Session.SaleCurrent.SaleItemBackup = saleSelected.SaleItem;
            
            Session.LoadDefaultValuesForSale();

            await PopupNavigation.Instance.PushAsync(new PopUpOptionsSaleComplete(false), true);
        }

        private async void TapGestureRecognizerNewSale_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            
            Session.SaleCurrent = new Sale
            {
                New = true,
                SaleItem = new List<SaleItem>(),
                Sync = true,
                CreatedAt = DateTime.Now,
                DateDelivery = DateTime.Now.Date
            };
            
            await Navigation.PushModalAsync(new SaleFlowClient(false, false));
        }

        public void LoadListView()
        {
            // Reads _rowCount sales starting at _offset and appends them, so earlier pages stay in
            // _list; if _rowCount is 20, the next call starts at offset 20.
            var sales = _repository.GetAll(_rowCount, _offset, null, true);

            foreach (var sale in sales)
            {
                _list.Add(sale);
            }
            _offset += _rowCount;
        }

        #endregion
    }
}
