/*
 * Shows a month's accounts-receivable entries, or the entries matching the session filter, grouped
 * by client name, with a header of monthly receivable totals. loadDash hides the list, then runs
 * GetAllBalance for the header and Load for the first page together. Load and LoadS append fetched
 * rows to _list, and LoadGroup rebuilds the client groups in _gg that LW displays. Scrolling to
 * the last entry asks for the next page. The filter popup and the edit popup call back into
 * FilterCallback, which replaces _list with a fresh filtered result. _atualDate, _page, _list, _gg
 * and Session.FiltersView are shared by all of these paths.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial;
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

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListAccountsReceivable : ViewBase
    {
        /// <summary>
        /// Month on display: GetAllBalance reads only its month and year, and Load reads its first
        /// and last day. The previous and next taps move it by one month.
        /// </summary>
        private DateTime _atualDate;
        /// <summary>
        /// Flat list of entries accumulated across pages. Load and LoadS append to it, while
        /// FilterCallback swaps in a new collection.
        /// </summary>
        private ObservableCollection<AccountsReceivable> _list = new ObservableCollection<AccountsReceivable>();
        /// <summary>
        /// One group per distinct client name, always rebuilt from _list by LoadGroup rather than
        /// edited in place.
        /// </summary>
        private ObservableCollection<ListViewGroupHeader> _gg = new ObservableCollection<ListViewGroupHeader>();

        /// <summary>
        /// Next page number to request. Each fetch passes _page++, so after the request for page 1
        /// it holds 2.
        /// </summary>
        private int _page = 1;

        public ListAccountsReceivable()
        {
            InitializeComponent();
            LW.GroupHeaderTemplate = new DataTemplate(new GroupHeaderTemplate().LoadDataTemplate);

            _atualDate = DateTime.Now;

            // Replaces whatever filter state Session holds with a new FiltersView instance for
            // this page.
            Session.FiltersView = new FiltersView();
        }

        protected override void OnAppearing()
        {
            // Reloads from page 1 for _atualDate's month each time the page appears.
            loadDash();
        }

        private void CallbackEventHandlerAccountsReceivableRelease(object sender, bool e)
        {
            _page = 1;
            _list.Clear();

            loadDash();
        }

        /// <summary>
        /// async void, so callers cannot await it. It hides the list, headers and empty state and
        /// shows the loading image. After a short delay it fetches the dashboard and the first page
        /// of the month query together. It uses Load even when a filter is active, although the
        /// header text reflects the filter.
        /// </summary>
        async void loadDash()
        {
            // Update Mês Cabeçalho
            UpdateMonth();

            ImageLoading.IsVisible = true;
            LW.IsVisible = false;
            FrameHeader.IsVisible = false;
            StackLayoutsearchLWEmpty.IsVisible = false;
            StackLayoutHeader.IsVisible = false;

            LabelHeader.Text = Session.FiltersView.Filtered ? "Filtrado período: " + Session.FiltersView.FilterDateDetail : "Lançamento(s)";

            await Task.Delay(500);

            // Paging restarts and _list is emptied just before the fetches, so Load builds the
            // groups from the first page only.
            _page = 1;
            _list.Clear();

            // Tasks
            var loadDash = GetAllBalance();
            var loadSync = Load();

            // LW and the empty-state layout are not set here. LoadGroup, reached through Load,
            // decides them; if Load returns on an error, LW stays hidden from the step above.
            await Task.WhenAll(loadDash, loadSync);

            LabelHeader.IsVisible = true;
            FrameHeader.IsVisible = true;
            StackLayoutHeader.IsVisible = true;
            ImageLoading.IsVisible = false;
            StackLayoutNavigation.IsVisible = true;
        }

        private async void LW_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = LW.ItemsSource as IList;
            // Pages further when the last entry of the last client group appears. A further page
            // that brings no rows leaves the groups as they are (Load, LoadS), so no entry appears
            // anew and paging stops there.
            // The filtered query is used while a filter is active, otherwise the month query.
            if (items.Count > 0 && e.Item == (items[items.Count - 1] as IList).Cast<object>().LastOrDefault())
            {
                if (Session.FiltersView.Filtered)
                    await LoadS();
                else
                    await Load();
            }
        }

        async Task LoadS()
        {
            // Same request as FilterCallback's, for the next page. When FilterAllPeriod is set,
            // both date bounds are passed as null.
            var syncAccounts = await _serviceAccountsReceivableApi.GetListRelease(
                    _page++,
                    Session.FiltersView.TypeReceivable,
                    Session.FiltersView.FilterAllPeriod ? (DateTime?)null : Session.FiltersView.StartDate,
                    Session.FiltersView.FilterAllPeriod ? (DateTime?)null : Session.FiltersView.EndDate,
                    Session.FiltersView.Filter ?? null,
                    Session.FiltersView.ClientId,
                    Session.FiltersView.ApplicationUserId ?? null,
                    "CreatedAt",
                    "DESC",
                    1000);

            // _page has already advanced, so after an error the next paging request asks for the
            // following page.
            if (syncAccounts.Errors.Any())
            {
                await _messages.Show(string.Join(" ", syncAccounts.Errors.Select(ew => ew).ToArray()), true, ETypeAlert.Warning, 1, false);

                return;
            }

            foreach (var account in syncAccounts.Data.Data.Release)
                _list.Add(account);

            // An empty page with rows already loaded leaves the groups, footer and header
            // unchanged. If _list is still empty, LoadGroup runs and shows the empty state.
            if (!syncAccounts.Data.Data.Release.Any() && _list.Any())
                return;

            LoadGroup();

            // The footer shows the resume of the latest page fetched.
            StackLayoutFooter.BindingContext = syncAccounts.Data.Data.Resume;
            LabelHeader.Text = Session.FiltersView.Filtered ? "Filtrado período: " + Session.FiltersView.FilterDateDetail : "Lançamento(s)";
        }

        private void TapGestureRecognizerBackSearch_Tapped(object sender, EventArgs e)
        {
            StackLayoutHeader.IsVisible = true;
            StackLayoutNavigation.IsVisible = true;
            StackLayoutsearchLWEmpty.IsVisible = false;
            FrameHeader.IsVisible = true;
            LabelHeader.IsVisible = false;

            KeyboardDevice.HideKeyboard();

            // loadDash also resets _page and reloads the month query, whatever the filter state.
            _page = 1;

            loadDash();
        }

        private async void TapGestureRecognizerFilter_Tapped(object sender, EventArgs e)
        {
            // Animation
            await _animation.AnimateAsync(sender);

            var filterGlobal = new PopUpFilter(ETypeFilter.AccountReceivable);

            // Subscribe for callback
            filterGlobal.CallbackEventArgsFilterGlobal += CallbackEventArgsFilterGlobal;
            // The callback is subscribed before the popup is pushed, so closing the filter always
            // reaches FilterCallback.
            await PopupNavigation.Instance.PushAsync(filterGlobal, true);
        }

        private async void CallbackEventArgsFilterGlobal(object sender, EventArgs e)
        {
            // Tasks
            await FilterCallback();
        }

        /// <summary>
        /// Clears both collections first. With a filter active it fetches page 1 of the filtered
        /// query and replaces the list with the result. Without one it falls back to loadDash and
        /// the month query. On a service error it returns with the loading image still shown and
        /// the list hidden.
        /// </summary>
        public async Task FilterCallback()
        {
            _list.Clear();
            _gg.Clear();

            if (Session.FiltersView.Filtered)
            {
                ImageLoading.IsVisible = true;
                LW.IsVisible = false;
                FrameHeader.IsVisible = false;
                StackLayoutsearchLWEmpty.IsVisible = false;
                StackLayoutHeader.IsVisible = false;

                _page = 1;

                var sync = await _serviceAccountsReceivableApi.GetListRelease(
                    _page++,
                    Session.FiltersView.TypeReceivable,
                    Session.FiltersView.FilterAllPeriod ? (DateTime?)null : Session.FiltersView.StartDate,
                    Session.FiltersView.FilterAllPeriod ? (DateTime?)null : Session.FiltersView.EndDate,
                    Session.FiltersView.Filter ?? null,
                    Session.FiltersView.ClientId,
                    Session.FiltersView.ApplicationUserId ?? null,
                    "CreatedAt",
                    "DESC",
                    1000);

                if (sync.Errors.Any())
                {
                    await _messages.Show(string.Join(" ", sync.Errors.Select(ew => ew).ToArray()), true, ETypeAlert.Warning, 1, false);

                    return;
                }

                // A new collection replaces the field rather than receiving appended rows.
                // LoadGroup and later LoadS calls read the field, so they work on this new
                // instance.
                _list = sync.Data.Data.Release.ToObservableCollection();

                LoadGroup();

                StackLayoutFooter.BindingContext = sync.Data.Data.Resume;

                // Empty
                StackLayoutsearchLWEmpty.IsVisible = !LW.IsVisible;

                ImageLoading.IsVisible = false;

                // Load and LoadS overwrite this text with the "Filtrado período: " prefix when a
                // later page arrives.
                LabelHeader.Text = Session.FiltersView.Filtered ? "Filtrado: " + Session.FiltersView.FilterDateDetail : "Lançamento(s)";
                LabelHeader.IsVisible = true;
                FrameHeader.IsVisible = true;
                StackLayoutHeader.IsVisible = true;
                ImageLoading.IsVisible = false;
            }
            else
            {
                _page = 1;

                loadDash();
            }
        }

        /// <summary>
        /// Groups _list by client name in alphabetical order. Each header sums the Value of that
        /// client's entries still waiting for payment, and entries are ordered by scheduled date.
        /// For example, one client with 150.00 waiting and 80.00 already received gets a header
        /// balance of 150.00; since that is above zero, the header uses the primary color. Every
        /// entry needs a non-null Client, because its Name is read for grouping.
        /// </summary>
        private void LoadGroup()
        {
            _gg.Clear();

            var entryGroup = _list.OrderBy(ew => ew.Client.Name).Select(ew => ew.Client.Name).Distinct();

            foreach (var cr in entryGroup)
            {
                var sumCostCenter = _list.Where(ew => ew.Client.Name == cr && ew.StatusAccountPayableReceivable == EStatusAccountPayableReceivable.WaitingPayReceive).Sum(ew => ew.Value);

                var header = new ListViewGroupHeader
                {
                    Header1 = cr.ToUpper(),
                    Header2 = "Saldo a receber: " + sumCostCenter.FormatBRLSign(),
                    Header3 = sumCostCenter > Decimal.Zero ? ColorsApp.PrimaryColorAppFrame.ToHex() : ColorsApp.LabelDefault.ToHex(),
                };

                // Deleted entries stay in the group but show the excluded label and the error
                // color in place of their date and balance color. ItemGroup8 carries the release
                // id that the tap handler sends to the detail request.
                foreach (var item in _list.Where(ew => ew.Client.Name == cr).OrderBy(ew => ew.DateScheduled))
                {
                    header.Add(new ItemsGroup
                    {
                        ItemGroup1 = item.StatusAccountPayableReceivable == EStatusAccountPayableReceivable.Deleted ? "Lanç. Excl." : item.DateScheduledDetail,
                        CircleColor = item.StatusAccountPayableReceivable == EStatusAccountPayableReceivable.Deleted ? ColorsApp.Error.ToHex() : item.BalanceDetailColor.ToHex(),
                        ItemGroup2 = item.ValueDetail,
                        ItemGroup3 = item.ReceivedDetail,
                        ItemGroup4 = item.ValueReceivedDetail,
                        ItemGroup5 = item.BalanceDetail,
                        ItemGroup6 = item.StatusAccountPayableReceivable == EStatusAccountPayableReceivable.Deleted ? ColorsApp.Error.ToHex() : item.BalanceDetailColor.ToHex(),
                        ItemGroup7 = item.NumberDocument,
                        ItemGroup8 = item.AccountsReceivableReleaseId.ToString()
                    });
                }

                _gg.Add(header);
            }

            // Setting the source to null first makes the ListView rebind, even though _gg is the
            // same instance it already held.
            LW.ItemsSource = null;
            LW.ItemsSource = _gg;

            // The list shows only when at least one client group exists; otherwise the empty-state
            // layout shows.
            LW.IsVisible = _gg.Any();
            StackLayoutsearchLWEmpty.IsVisible = !LW.IsVisible;
        }

        async Task GetAllBalance()
        {
            // On an error the header keeps its previous binding context, so earlier totals remain
            // visible.
            var balance = await _serviceAccountsReceivableApi.GetDashboard(_atualDate.Month, _atualDate.Year);

            if (balance.Errors.Any())
            {
                await _messages.Show(balance.Errors.FirstOrDefault(), true, ETypeAlert.Error, 1, true);

                return;
            }

            FrameHeader.BindingContext = new Model.Financial.Resume.InvoiceResumeFinancial
            {
                ValueToReceive = balance.ValueToReceive,
                ValueReceived = balance.ValueReceived,
                ValueReceiveNextMonth = balance.ValueReceiveNextMonth,
                ValueReceiveLastMonth = balance.ValueReceiveLastMonth
            };
        }

        async Task Load()
        {
            // Start
            LW.BeginRefresh();

            // Fixed month query: all receivable types from the first to the last day of
            // _atualDate's month, with no text, client or user filter.
            var sync = await _serviceAccountsReceivableApi.GetListRelease(
                       _page++,
                       _belleno.Common.Enums.ETypeReceivable.All,
                       _atualDate.GetFirstDayMonth(),
                       _atualDate.GetLastDayMonth(),
                       "",
                       null,
                       null,
                       "CreatedAt",
                       "DESC",
                       1000);

            if (sync.Errors.Any())
            {
                await _messages.Show(string.Join(" ", sync.Errors.Select(ew => ew).ToArray()), true, ETypeAlert.Warning, 1, false);

                return;
            }

            foreach (var account in sync.Data.Data.Release)
               _list.Add(account);

            // Stop
            LW.EndRefresh();

            // Same rule as in LoadS: an empty page after earlier rows stops paging without
            // rebuilding the groups.
            if (!sync.Data.Data.Release.Any() && _list.Any())
                return;

            LoadGroup();

            StackLayoutFooter.BindingContext = sync.Data.Data.Resume;

            LabelHeader.Text = Session.FiltersView.Filtered ? "Filtrado período: " + Session.FiltersView.FilterDateDetail : "Lançamento(s)";

        }

        private async void TapGestureRecognizerNext_Tapped(object sender, EventArgs e)
        {
            // Animation
            await _animation.AnimateAsync(sender);

            // AddMonths clamps the day, so a 31st becomes the last day of a shorter month. Only
            // month and year are read afterwards, so the shown month still moves by exactly one.
            _atualDate = _atualDate.AddMonths(1);

            _list.Clear();

            _page = 1;

            loadDash();
        }

        private async void TapGestureRecognizerPrev_Tapped(object sender, EventArgs e)
        {
            // Animation
            await _animation.AnimateAsync(sender);

            _atualDate = _atualDate.AddMonths(-1);

            _list.Clear();

            _page = 1;

            loadDash();
        }

        private void UpdateMonth()
        {
            // The current month label carries the year, while the neighbouring labels show only
            // abbreviated month names.
            LabelMesAtual.Text = $"{_atualDate.GetNameMonth().Capitalize()} {_atualDate.Year}";

            LabelMesNext.Text = _atualDate.AddMonths(1).GetNameMonthAbbreviate().Capitalize();

            LabelMesPrev.Text = _atualDate.AddMonths(-1).GetNameMonthAbbreviate().Capitalize();

            _page = 1;
        }

        private async void TapGestureRecognizerReports_Tapped(object sender, EventArgs e)
        {
            // Animation
            await _animation.AnimateAsync(sender);

            // No callback is subscribed here, so closing this popup does not refresh the list.
            await PopupNavigation.Instance.PushAsync(new PopUpAccountsReceivableFutureMonths(), true);
        }

        private async void CallbackEventHandlerAccountsReceivableReleaseEdit(object sender, AccountsReceivableRelease e)
        {
            // Only a non-null release triggers a refresh. The list reload through FilterCallback
            // and the dashboard reload run at the same time.
            if (e != null)
            {

                var loadDash = FilterCallback();
                var loadSummaryStatement = GetAllBalance();

                await Task.WhenAll(loadDash, loadSummaryStatement);
            }
        }

        private async void LW_ItemTappedItem(object sender, ItemTappedEventArgs e)
        {
            // Animation
            await _animation.AnimateAsync(sender);

            // LW's items are the group entries built by LoadGroup, so a tapped item is an
            // ItemsGroup.
            var safeItem = e.Item as ItemsGroup;

            (sender as ListView).SelectedItem = null;

            await Task.Delay(500);

            var sync = await _serviceAccountsReceivableApi.GetListDetailRelease(safeItem.ItemGroup8);

            if (sync.Errors.Any())
            {
                await _messages.Show(sync.Errors.FirstOrDefault(), true, ETypeAlert.Error, 1, false);

                // Both branches restore the loading image and header, so whatever the detail
                // request returns, the page is left in its normal state.
                ImageLoading.IsVisible = false;
                StackLayoutHeader.IsVisible = true;

                return;
            }
            else
            {
                ImageLoading.IsVisible = false;
                StackLayoutHeader.IsVisible = true;

                var popUpAccountsReceivableReleaseEdit = new PopUpAccountsReceivableReleaseEdit(sync);

                // Subscribe for callback
                popUpAccountsReceivableReleaseEdit.CallbackEventHandlerAccountsReceivableReleaseEdit += CallbackEventHandlerAccountsReceivableReleaseEdit;
                await PopupNavigation.Instance.PushAsync(popUpAccountsReceivableReleaseEdit, true);
            }
        }
    }
}
