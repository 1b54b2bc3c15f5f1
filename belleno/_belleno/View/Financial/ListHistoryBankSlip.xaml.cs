/*
 * Shows a paged list of bank slips that grows as the user scrolls, with a filtered mode and popups
 * for slip details. Each page is appended to one observable collection bound to LW, while _page
 * and _rows track the next page to request and how many rows are shown. Until a filter is applied,
 * LoadHistoy fetches unfiltered pages. Once CallbackEventArgsFilterGlobal sets _seachMode, LoadS
 * fetches pages using the filters held in Session.FiltersView. Closing a detail popup or applying
 * a filter resets paging and reloads from page one in the current mode.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial.Resume;
using _belleno.Model.Global;
using _belleno.Service;
using _belleno.View.Commercial;
using _belleno.View.Global;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListHistoryBankSlip : _belleno.Common.ViewBase
    {
        #region Variables

        ObservableCollection<BankSlipView> _list = new ObservableCollection<BankSlipView>();
        /// <summary>
        /// Holds the last page response received; RefreshTotal reads its row counts.
        /// </summary>
        Model.Global.Resume.SyncViewPaging<List<BankSlipView>> _l = new Model.Global.Resume.SyncViewPaging<List<BankSlipView>>();
        bool _seachMode = false;
        System.Nullable<Guid> _saleId;
        /// <summary>
        /// Next page to request; each fetch post-increments it, so the first call asks for page 1
        /// and leaves it at 2.
        /// </summary>
        int _page = 1;
        /// <summary>
        /// Running count of rows shown so far, added to by RefreshTotal after each page.
        /// </summary>
        int _rows = 0;

        #endregion Variables

        #region Construtors

        public ListHistoryBankSlip(Guid? saleId = null)
        {
            InitializeComponent();

            _saleId = saleId;

            // With a sale id the page opens that slip's detail popup instead of loading the list;
            // LoadSaleId is started without being awaited.
            if (_saleId != null)
            {
                LoadSaleId();
                return;
            }

            // Replaces whatever filters were in the session before the unfiltered list loads.
            Session.FiltersView = new FiltersView();

            LoadHistoy(true);
        }

        #endregion Construtors

        #region Methods

        async Task LoadHistoy(bool firtsLoading = false)
        {
            if (firtsLoading)
            {
                await Task.Delay(2000);
            }

            if (_seachMode) return;

            var l = await _serviceApi.GetList(_page++);

            // Checked again after the await, so a page fetched without filters is dropped if a
            // filter was applied while it loaded.
            if (_seachMode) return;

            _l = l;

            foreach (var item in _l.Data.Data)
            {
                _list.Add(item);
            }

            LW.IsVisible = _list.Any();

            LW.ItemsSource = _list;

            RefreshTotal();
        }

        async Task LoadS()
        {
            await Task.Delay(2000);
            // When FilterAllPeriod is set, both dates are passed as null, so no date range is sent
            // with the request.
            _l = await _serviceApi.GetList(_page++, Session.FiltersView.FilterAllPeriod ? null : (DateTime?)Session.FiltersView.StartDate, Session.FiltersView.FilterAllPeriod ? null : (DateTime?)Session.FiltersView.EndDate,
                Session.FiltersView.Filter, Session.FiltersView.BankSlipStatus, Session.FiltersView.BankSlipStatusPayment, Session.FiltersView.ClientId);

            foreach (var item in _l.Data.Data)
            {
                _list.Add(item);
            }

            LW.IsVisible = _list.Any();

            LW.ItemsSource = _list;

            RefreshTotal();
        }

        void RefreshTotal()
        {
            ImageLoading.IsVisible = false;
            // The empty label is the inverse of the list's visibility, which the loaders set from
            // whether any item exists.
            LabelEmpty.IsVisible = !LW.IsVisible;
            StackLayoutFooter.IsVisible = _list.Any();
            StackLayoutHeader.IsVisible = _list.Any();
            // The sum of Rows over every loaded page: two pages of 20 rows show "Exibindo 40 de"
            // followed by TotalRows.
            LabelTotal.Text = $"Exibindo {_rows += _l.Data.Rows} de {_l.Data.TotalRows}";
        }

        async Task LoadSaleId()
        {
            var sale = await _serviceApi.GetDetail(_saleId.Value);
            var showPopUp = new PopUpBankSlipDetail(sale, 30);

            showPopUp.CallbackBankSlipDetail += CallbackBankSlipDetail;

            await PopupNavigation.Instance.PushAsync(showPopUp);
        }


        async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var item = (sender as Frame).BindingContext;

            var b = item as BankSlipView;

            var showPopUp = new PopUpBankSlipDetail(b, 30);

            showPopUp.CallbackBankSlipDetail += CallbackBankSlipDetail;

            await PopupNavigation.Instance.PushAsync(showPopUp);
        }

        async void CallbackBankSlipDetail(object sender, BankSlipView e)
        {
            // Paging and the list are cleared so the reload starts again from page 1, not after
            // the rows already shown.
            _page = 1;
            _rows = 0;
            _list.Clear();

            if (_seachMode)
            {
                await LoadS();
            }
            else
            {
                await LoadHistoy();
            }
        }

        async void LW_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var item = LW.ItemsSource as System.Collections.IList;
            // Only the last item's appearance loads the next page; ItemsSource stays null until
            // the first load assigns it.
            if (item != null && e.Item == item[item.Count - 1])
            {
                if (_seachMode)
                {
                    await LoadS();
                }
                else
                {
                    await LoadHistoy();
                }
            }
        }

        async void TapGestureRecognizerFilter_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var showPopUpFilter = new PopUpFilter(ETypeFilter.BanckSlip);

            showPopUpFilter.CallbackEventArgsFilterGlobal += CallbackEventArgsFilterGlobal;

            await PopupNavigation.Instance.PushAsync(showPopUpFilter);
        }

        async void CallbackEventArgsFilterGlobal(object sender, EventArgs e)
        {
            _page = 1;
            _rows = 0;
            ImageLoading.IsVisible = true;
            LW.IsVisible = false;
            LabelEmpty.IsVisible = false;
            StackLayoutFooter.IsVisible = false;
            StackLayoutHeader.IsVisible = false;
            _list.Clear();
            // Search mode is never switched back off here, so from now on scrolling and refreshes
            // use LoadS, and LoadHistoy returns early.
            _seachMode = true;
            await LoadS();
        }

        async void TapGestureRecognizernewLoose_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // A new slip requires the company's data to be complete; otherwise an error is shown
            // and nothing opens.
            if (!Session.Company.IsBankSlipAble())
            {
                await _messages.Show($"Para gerar boleto é obrigatório o preenchimento dos dados da sua empresa. Toque sobre a logo e informe seus dados", true, ETypeAlert.Error);
                return;
            }

            // Default values are put into the session before the client flow opens as a modal
            // page.
            Session.LoadDefaultValuesForGenerateBankSlipLoose();

            await Navigation.PushModalAsync(new SaleFlowClient(false, true));

        }
        #endregion Methods
    }
}
