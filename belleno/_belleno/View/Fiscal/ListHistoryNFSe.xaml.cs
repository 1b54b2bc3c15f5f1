/*
 * Shows a paged, scrollable list of NFSe records from ServiceNFSeHistoryApi or, when given a sale
 * id, opens the detail popup for that sale. Pages come from LoadHistoy, which sends only the
 * authorized-only flag, or from LoadS, which also sends the date range and text filter from
 * Session.FiltersView. Both append to the shared _list and then call RefreshTotal to update counts
 * and visibility. Scrolling to the last item requests the next page. Closing a detail popup or
 * applying a filter resets the page, the row count and the list before reloading.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Fiscal;
using _belleno.Model.Global;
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

namespace _belleno.View.Fiscal
{
    /// <summary>
    /// History class register;
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListHistoryNFSe : ViewBase
    {
        private ServiceNFSeHistoryApi _serviceApi = new ServiceNFSeHistoryApi(null);

        /// <summary>
        /// Running total of rows received since the last reset; RefreshTotal adds each page's count
        /// to it and shows it in LabelTotal.
        /// </summary>
        int _rows;
        /// <summary>
        /// Set when a filter is applied and never cleared in this class; it makes later pages and
        /// reloads use LoadS instead of LoadHistoy.
        /// </summary>
        private bool _seachMode;
        private Guid? _saleId;
        /// <summary>
        /// Every loaded page is appended here; LW is bound to this same instance, so clearing it
        /// empties the list view.
        /// </summary>
        private readonly ObservableCollection<NFSe> _list = new ObservableCollection<NFSe>();
        private _belleno.Model.Global.Resume.SyncViewPaging<List<NFSe>> _l = new _belleno.Model.Global.Resume.SyncViewPaging<List<NFSe>>();
        /// <summary>
        /// Next page to request; each load passes the current value and then increments it, so the
        /// first call asks for page 1.
        /// </summary>
        private int _page = 1;

        /// <summary>
        /// Start ViewList Controller
        /// </summary>
        /// <param name="saleId">This is a filter, the main use of this is asopen a sale without go into menu</param>
        public ListHistoryNFSe(Guid? saleId = null)
        {
            InitializeComponent();

            _saleId = saleId;
            // With a sale id the page opens that sale's detail directly and keeps the current
            // filters; otherwise the filters are reset and the first page loads. Neither call is
            // awaited, because a constructor cannot await.
            if (_saleId != null)
                LoadSaleId();
            else
            {
                Session.FiltersView = new Model.Global.FiltersView();
                LoadHistoy(true);
            }
        }

        async Task LoadHistoy(bool firtsLoading = false)
        {
            if (firtsLoading)
                await Task.Delay(2000);

            // Checked before and after the request so that a page arriving after a filter was
            // applied is dropped instead of mixing unfiltered rows into the search results.
            if (_seachMode) return;

            var l = await _serviceApi.GetList(_page++, Session.FiltersView.FiscalInvoiceOnlyAuthorized);

            if (_seachMode) return;

            _l = l;

            foreach (var s in _l.Data.Data)
                _list.Add(s);

            LW.IsVisible = _list.Any();
            LW.ItemsSource = _list;

            //Refresh total rows
            RefreshTotal();
        }

        async Task LoadS()
        {
            await Task.Delay(2000);

            // When FilterAllPeriod is set, both dates are passed as null, so only the authorized
            // flag and the text filter narrow the request.
            DateTime? startDate = Session.FiltersView.FilterAllPeriod ? (DateTime?)null : Session.FiltersView.StartDate;
            DateTime? endDate = Session.FiltersView.FilterAllPeriod ? (DateTime?)null : Session.FiltersView.EndDate;
            string filter = Session.FiltersView.Filter ?? null;

            _l = await _serviceApi.GetList(_page++, Session.FiltersView.FiscalInvoiceOnlyAuthorized, startDate, endDate, filter);

            foreach (var item in _l.Data.Data)
                _list.Add(item);

            LW.IsVisible = _list.Any();
            RefreshTotal();
        }

        void RefreshTotal()
        {
            //imagem de carregamento
            ImageLoading.IsVisible = false;

            //Empty rows citilies
            LabelEmpty.IsVisible = !LW.IsVisible;

            StackLayoutFooter.IsVisible = _list.Any();
            LabelTotal.IsVisible = _list.Any();

            // The count accumulates page by page; for example, two pages of 20 rows out of 55 show
            // "Exibindo 40 de 55". Calling this twice for one page would count that page twice.
            LabelTotal.Text = $"Exibindo {_rows += _l.Data.Rows} de {_l.Data.TotalRows}";
        }

        async Task LoadSaleId()
        {
            //Start Loading...
            await StarLoading();

            //Service find sale to passa away an argument.
            var nfse = await _serviceApi.GetListDetail(_saleId.Value);

            //Sale descrption from focus
            var descPopUp = new PopUpNFSeDetail(nfse);
            // Closing the detail triggers a full reload of the list through CallbackNFSeDetail.
            descPopUp.CallbackNFSeDetail += CallbackNFSeDetail;
            await PopupNavigation.Instance.PushAsync(descPopUp);

            //End Loading...
            await EndLoading();
        }

        async void LW_ItemTapped(object sender, EventArgs e)
        {
            //Revert Color
            await _animation.AnimateAsync(sender);

            //Variable instance 
            var objReceive = (sender as Frame).BindingContext;

            //Variable sender save data
            var item = objReceive as NFSe;

            //Sale descrption from focus
            var descPopUp = new PopUpNFSeDetail(item);
            descPopUp.CallbackNFSeDetail += CallbackNFSeDetail;
            await PopupNavigation.Instance.PushAsync(descPopUp);
        }

        /// <summary>
        /// Restarts paging from page 1 with an empty list and reloads using whichever mode is
        /// active.
        /// </summary>
        private async void CallbackNFSeDetail(object sender, NFSe e)
        {
            //Reset table
            _page = 1;
            _rows = 0;
            _list.Clear();

            //Reload table
            if (_seachMode)
                await LoadS();
            else
                await LoadHistoy();
        }

        private async void LW_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Fetches the next page only when the last item of the bound list scrolls into view;
            // this relies on ItemsSource having been set to _list.
            if (LW.ItemsSource is IList collection && e.Item == collection[collection.Count - 1])
            {
                if (_seachMode)
                    await LoadS();
                else
                    await LoadHistoy();
            }
        }

        async void TapGestureRecognizerFilter_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var descPopUp = new PopUpFilter(ETypeFilter.NFSe);
            descPopUp.CallbackEventArgsFilterGlobal += CallbackEventArgsFilterGlobal;
            await PopupNavigation.Instance.PushAsync(descPopUp);
        }

        private async void CallbackEventArgsFilterGlobal(object sender, EventArgs e)
        {
            //Reset table;
            _page = 1;
            _rows = 0;

            // Shows the loading state and hides the list, footer and empty label until
            // RefreshTotal, called from LoadS, sets them again.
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
