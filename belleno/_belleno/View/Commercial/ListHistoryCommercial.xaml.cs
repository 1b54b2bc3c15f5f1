/*
 * Shows the sale history as a paged list, newest first, 15 sales per page. The constructor resets
 * the session filters and starts an unfiltered load; each time the last row appears, the next page
 * is fetched with LoadHistoy, or with LoadS once a search has begun. The filter popup callback and
 * the sale options popup callback both reset the page, the row counter and the shared collection,
 * then switch to search mode, which also makes any unfiltered load still in flight drop its
 * result. Both loaders append to _list and end in RefreshTotal, which updates the labels and may
 * remove already synced sales.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListHistoryCommercial : ViewBase
    {
        /// <summary>
        /// Running count shown in LabelTotal, built by adding each page's Rows in RefreshTotal;
        /// reset to 0 whenever the list is reloaded.
        /// </summary>
        private int _rows;
        /// <summary>
        /// Set by both popup callbacks and never cleared here, so after the first search all
        /// further paging goes through LoadS.
        /// </summary>
        private bool _seachMode;
        private ObservableCollection<Sale> _list = new ObservableCollection<Sale>();
        /// <summary>
        /// Latest page response; RefreshTotal reads its Data.Rows and Data.TotalRows, so it must be
        /// assigned before RefreshTotal runs.
        /// </summary>
        SyncViewPaging<List<Sale>> _l = new SyncViewPaging<List<Sale>>();
        private ServiceSaleHistoryApi _serviceApi = new ServiceSaleHistoryApi(null);
        /// <summary>
        /// Next page to request; each loader uses post-increment, so a call asks for page 1 and
        /// leaves 2.
        /// </summary>
        private int _page = 1;

        public ListHistoryCommercial()
        {
            InitializeComponent();
            Session.FiltersView = new Model.Global.FiltersView();
            LoadHistoy(true);
        }

        private async void LoadHistoy(bool firtsLoading = false)
        {
            try
            {
                if (firtsLoading) await Task.Delay(1000);
                // Checked before and after the request so a page fetched without filters is
                // discarded if a search started meanwhile, instead of being mixed into the search
                // results.
                if (_seachMode) return;
                // Page, no dates, empty filter, no client or sale type, ordered by CreatedAt
                // descending, 15 per page.
                var l = await _serviceApi.GetList(_page++, null, null, "", null, null, "CreatedAt", "DESC", 15);
                if (_seachMode) return;
                _l = l;

                if (_l.Errors.Any())
                {
                    await _messages.Show(_l.Errors.FirstOrDefault(), true, ETypeAlert.Error, 1, true, false);
                    return;
                }

                foreach (var item in _l.Data.Data) _list.Add(item);

                LW.IsVisible = _list.Any();
                // ItemsSource is set here and in LoadS, always to this same collection. Later loads
                // and reloads clear and refill it, so the list updates in place.
                LW.ItemsSource = _list;
                RefreshTotal();
            }
            catch (Exception)
            {
                await _messages.Show("Erro ao lista o histórico. Tente novamente", true, ETypeAlert.Warning, 1, false, false);
            }
        }

        private async Task LoadS()
        {
            try
            {
                await Task.Delay(1000);
                // With FilterAllPeriod set, both dates become null and no date range is sent.
                DateTime? start = !Session.FiltersView.FilterAllPeriod ? Session.FiltersView.StartDate : (DateTime?)null;
                DateTime? end = !Session.FiltersView.FilterAllPeriod ? Session.FiltersView.EndDate : (DateTime?)null;
                string filter = Session.FiltersView.Filter;
                Guid? clientId = Session.FiltersView.ClientId;
                Guid? typeSaleId = Session.FiltersView.TypeSaleId;

                // Filters are read from Session.FiltersView on every call, so each later page uses
                // the filters current at that moment.
                _l = await _serviceApi.GetList(_page++, start, end, filter, clientId, typeSaleId, "CreatedAt", "DESC", 15);

                if (_l.Errors.Any())
                {
                    await _messages.Show(_l.Errors.FirstOrDefault(), true, ETypeAlert.Error, 1, true, false);
                    return;
                }

                foreach (var item in _l.Data.Data) _list.Add(item);

                LW.IsVisible = _list.Any();
                LW.ItemsSource = _list;
                RefreshTotal();
            }
            catch (Exception)
            {
                await _messages.Show("Erro ao listar a pesquisa do histórico. Tente novamente", true, ETypeAlert.Warning, 1, false, false);
            }
        }

        private void RefreshTotal()
        {
            ImageLoading.IsVisible = false;
            LabelEmpty.IsVisible = !LW.IsVisible;
            LabelTotal.IsVisible = _list.Any();

            // When sales are pending sync, each sale that GetAllSyncWeb(false) returns is removed
            // from the list by SaleId; an id not in the list gives Remove(null), which removes
            // nothing.
            if (Session.Dashboard.IsSalesPendingSync)
            {
                RepositorySale _repositorySale = new RepositorySale();
                ///Faz a sincronização com o que está na base de dados
                var list = _repositorySale.GetAllSyncWeb(false);
                foreach (var i in list)
                {
                    _list.Remove(_list.FirstOrDefault(ew => ew.SaleId == i.SaleId));
                }
            }

            // The count comes from server values, not _list.Count: two 15-row pages out of 40 give
            // "Exibindo 30 de 40", even if some rows were removed above.
            LabelTotal.Text = $"Exibindo {_rows += _l.Data.Rows} de {_l.Data.TotalRows}";

        }

        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // The tapped Frame's BindingContext is the Sale of that row.
            var obj = (sender as Frame).BindingContext;
            LW.SelectedItem = null;

            Sale s = obj as Sale;

            Session.SaleCurrent = s;
            // Keeps the discounted final value on the session sale before the options popup can
            // change it.
            Session.SaleCurrent.ValueFinalSaleBackup = s.ValueFinalSaleWithDiscount;
            PopUpOptionsSaleComplete popup = new PopUpOptionsSaleComplete(true);
            popup.CallbackEventHandlerPopUpOptionsSaleComplete += CallbackEventHandlerPopUpOptionsSaleComplete;
            await PopupNavigation.Instance.PushAsync(popup);
        }

        private async void CallbackEventHandlerPopUpOptionsSaleComplete(object sender, EventArgs e)
        {
            // After the popup finishes, the list restarts from page 1 in search mode, so it is
            // reloaded with the session filters.
            _page = 1;
            _rows = 0;
            ImageLoading.IsVisible = true;
            LW.IsVisible = false;
            LabelEmpty.IsVisible = false;
            LabelTotal.IsVisible = false;
            _list.Clear();
            _seachMode = true;
            await LoadS();
        }

        private async void LW_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = LW.ItemsSource as IList;
            // Loads more only when the row appearing is the last item of the current collection.
            if (items != null && e.Item == items[items.Count - 1])
            {
                // The search load is awaited; the unfiltered load is async void and runs without
                // being awaited.
                if (_seachMode) await LoadS();
                else LoadHistoy(false);
            }
        }

        private async void TapGestureRecognizerFilter_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            PopUpFilter popup = new PopUpFilter(ETypeFilter.Sale);
            popup.CallbackEventArgsFilterGlobal += CallbackEventArgsFilterGlobal;

            await PopupNavigation.Instance.PushAsync(popup);
        }

        private async void CallbackEventArgsFilterGlobal(object sender, EventArgs e)
        {
            _page = 1;
            _rows = 0;
            ImageLoading.IsVisible = true;
            LW.IsVisible = false;
            LabelEmpty.IsVisible = false;
            LabelTotal.IsVisible = false;
            _list.Clear();
            _seachMode = true;
            await LoadS();
        }

        private async void TapGestureRecognizernewSale_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // A new sale starts with no items, created now and due today at midnight, before the
            // sale flow opens modally.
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
    }
}
