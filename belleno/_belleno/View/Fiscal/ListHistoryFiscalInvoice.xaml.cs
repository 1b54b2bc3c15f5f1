/*
 * Shows a newest-first, paged list of fiscal invoices from ServiceFiscalInvoiceHistoryApi, or,
 * when given a sale id, opens that sale's invoice detail popup instead. Pages of 15 are appended
 * to one ObservableCollection, and the next page is fetched when the last item appears. _page and
 * _rows carry the paging state across loads. Applying a filter turns on search mode, after which
 * LoadS, with the session's period and text, replaces LoadHistoy. When a detail popup raises its
 * callback, paging resets and loading restarts from page 1 in the active mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Fiscal.Resume;
using _belleno.Model.Global;
using _belleno.Model.Global.Resume;
using _belleno.Service;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListHistoryFiscalInvoice : ViewBase
    {
        private ServiceFiscalInvoiceHistoryApi _serviceApi =
            new ServiceFiscalInvoiceHistoryApi(null);

        /// <summary>
        /// Running count of rows shown, added to in RefreshTotal and reset to 0 whenever the list
        /// is cleared.
        /// </summary>
        private int _rows;
        /// <summary>
        /// Set once a filter is applied and never cleared here, so every later load goes through
        /// LoadS.
        /// </summary>
        private bool _seachMode;
        private readonly Guid? _saleId;

        private ObservableCollection<FiscalInvoiceView> _list =
            new ObservableCollection<FiscalInvoiceView>();


        private SyncViewPaging<List<FiscalInvoiceView>> _l =
            new SyncViewPaging<List<FiscalInvoiceView>>();


        /// <summary>
        /// Next page to request; it is post-incremented on each GetList call, so the first call
        /// asks for page 1 and the next for page 2.
        /// </summary>
        private int _page = 1;

        public ListHistoryFiscalInvoice(Guid? saleId = null)
        {
            InitializeComponent();
            _saleId = saleId;
            if (_saleId != null)
                LoadSaleId();
            else
            {
                // Replaces the session filters, so LoadHistoy reads FiscalInvoiceOnlyAuthorized
                // from a new FiltersView rather than from earlier values.
                Session.FiltersView = new FiltersView();
                LoadHistoy(true);
            }
        }


        private async Task LoadHistoy(bool firtsLoading = false)
        {
            if (firtsLoading) await Task.Delay(2000);
            // Checked before and after the request, so a page that arrives after a filter was
            // applied is dropped rather than mixed into the search results.
            if (_seachMode) return;
            var l = await _serviceApi.GetList(_page++, Session.FiltersView.FiscalInvoiceOnlyAuthorized, null, null, "", "CreatedAt", "DESC", 15);
            if (_seachMode) return;
            _l = l;
            foreach (var payment in _l.Data.Data)
            {
                _list.Add(payment);
            }

            LW.IsVisible = _list.Any();
            LW.ItemsSource = _list;
            RefreshTotal();
        }

        private async Task LoadS()
        {
            await Task.Delay(2000);
            // When FilterAllPeriod is set, both dates are null and no date range is sent.
            var startDate = !Session.FiltersView.FilterAllPeriod
                ? (DateTime?) Session.FiltersView.StartDate
                : null;
            var endDate = !Session.FiltersView.FilterAllPeriod
                ? (DateTime?) Session.FiltersView.EndDate
                : null;
            var filterText = Session.FiltersView.Filter;
            _l = await _serviceApi.GetList(_page++, Session.FiltersView.FiscalInvoiceOnlyAuthorized, startDate, endDate, filterText, "CreatedAt", "DESC", 15);
            foreach (var q in _l.Data.Data)
            {
                _list.Add(q);
            }

            LW.IsVisible = _list.Any();
            LW.ItemsSource = _list;
            RefreshTotal();
        }

        private void RefreshTotal()
        {
            ImageLoading.IsVisible = false;
            LabelEmpty.IsVisible = !LW.IsVisible;
            StackLayoutFooter.IsVisible = _list.Any();
            LabelTotal.IsVisible = _list.Any();
            // _rows grows by the latest page's row count: two pages of 15 with TotalRows 40 show
            // "Exibindo 30 de 40".
            LabelTotal.Text = $"Exibindo {_rows += _l.Data.Rows} de {_l.Data.TotalRows}";
        }


        private async Task LoadSaleId()
        {
            await StarLoading();
            // The detail is fetched by sale id, so this path skips the list and shows the popup
            // first.
            var d = await _serviceApi.GetListDetail(_saleId.Value);
            var p = new PopUpFiscalInvoiceDetail(d);
            p.CallbackFiscalInvoiceDetail += CallbackFiscalInvoiceDetail;
            await PopupNavigation.Instance.PushAsync(p);
            await EndLoading(true);
        }

        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var obj = (sender as Frame).BindingContext;
            var d = obj as FiscalInvoiceView;
            var p = new PopUpFiscalInvoiceDetail(d);
            p.CallbackFiscalInvoiceDetail += CallbackFiscalInvoiceDetail;
            await PopupNavigation.Instance.PushAsync(p);
        }

        /// <summary>
        /// Clears the list and restarts from page 1 so the list shows the data as it is after the
        /// popup's change.
        /// </summary>
        private async void CallbackFiscalInvoiceDetail(object sender, FiscalInvoiceView e)
        {
            _page = 1;
            _rows = 0;
            _list.Clear();
            if (_seachMode)
                await LoadS();
            else
                await LoadHistoy();
        }

        private async void LW_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = LW.ItemsSource as IList;
            // Loading more only when the last bound item scrolls into view gives incremental
            // paging.
            if (items != null && e.Item == items[items.Count - 1])
            {
                if (_seachMode)
                    await LoadS();
                else
                    await LoadHistoy();
            }
        }

        private async void TapGestureRecognizerFilter_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            var p = new PopUpFilter(ETypeFilter.FiscalInvoice);
            p.CallbackEventArgsFilterGlobal += CallbackEventArgsFilterGlobal;
            await PopupNavigation.Instance.PushAsync(p);
        }

        private async void CallbackEventArgsFilterGlobal(object sender, EventArgs e)
        {
            // Resets paging and hides list, footer and empty label, showing only the loading image
            // until LoadS shows the first filtered page.
            _page = 1;
            _rows = 0;
            ImageLoading.IsVisible = true;
            LW.IsVisible = false;
            LabelEmpty.IsVisible = false;
            StackLayoutFooter.IsVisible = false;
            LabelTotal.IsVisible = false;
            _list.Clear();
            _seachMode = true;

            await LoadS();
        }
    }
}
