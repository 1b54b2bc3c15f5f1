/*
 * Shows one month's expenses in a list that grows 15 entries at a time, newest first, with
 * previous and next controls to change the month and pop-ups to view or add an expense. LoadHistoy
 * and LoadS both ask the service for page _page of the month's date range, append the results to
 * _list and call RefreshTotal, which sets the totals and decides which views are visible. Reaching
 * the last row fetches the next page. Changing the month resets _page and _list and bumps
 * _loadVersion, so any load started earlier drops its result after its next await.
 */
using _belleno.Common;
using _belleno.Model.Financial.Resume;
using _belleno.Model.Global.Resume;
using _belleno.Service;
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
    public partial class ListExpense : ViewBase
    {
        /// <summary>
        /// The month being shown. Loads use only its first and last day, so the day part does not
        /// matter.
        /// </summary>
        private DateTime _atualDate;
        private ObservableCollection<ExpenseListView> _list = new ObservableCollection<ExpenseListView>();
        /// <summary>
        /// Last service response. RefreshTotal reads the month total and row count from here, not
        /// from _list.
        /// </summary>
        private SyncViewExpense _l = new SyncViewExpense();
        /// <summary>
        /// Next page to request. Each load uses it and then increments it, so the first call asks
        /// for page 1 and the next for page 2.
        /// </summary>
        private int _page = 1;
        /// <summary>
        /// Incremented on every month change. Each load copies it at the start and stops if it has
        /// changed after an await.
        /// </summary>
        private int _loadVersion;

        public ListExpense()
        {
            InitializeComponent();

            _atualDate = DateTime.Now;

            // Not awaited, so the constructor returns while the first page is still loading.
            LoadHistoy(true);
        }

        private async Task LoadHistoy(bool firtsLoading = false)
        {
            var version = _loadVersion;
            UpdateMonth();

            if (firtsLoading)
            {
                // The first load waits one second. A month change during that wait abandons it
                // through the version check.
                await Task.Delay(1000);
                if (version != _loadVersion) return;
            }

            var fist = _atualDate.GetFirstDayMonth();
            var last = _atualDate.GetLastDayMonth();

            // Requests 15 rows for the month with an empty filter string, sorted by CreatedAt
            // descending.
            var result = await _serviceApi.GetList(_page++, fist, last, "", "CreatedAt", "DESC", 15);
            if (version != _loadVersion) return;
            _l = result;

            foreach (var item in _l.Data.Data)
            {
                _list.Add(item);
            }

            RefreshTotal();
        }

        /// <summary>
        /// Does the same fetch as LoadHistoy, but first hides the list, total and empty label and
        /// shows the loading image. The month labels are left to its callers.
        /// </summary>
        private async Task LoadS()
        {
            var version = _loadVersion;
            ImageLoading.IsVisible = true;
            FrameValueMonth.IsVisible = false;
            LabelEmpty.IsVisible = false;
            LW.IsVisible = false;

            await Task.Delay(1000);
            if (version != _loadVersion) return;

            var fist = _atualDate.GetFirstDayMonth();
            var last = _atualDate.GetLastDayMonth();

            var result = await _serviceApi.GetList(_page++, fist, last, "", "CreatedAt", "DESC", 15);
            if (version != _loadVersion) return;
            _l = result;

            foreach (var item in _l.Data.Data)
            {
                _list.Add(item);
            }

            RefreshTotal();
        }
          
        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var item = (sender as Frame).BindingContext;
            var itemList = item as ExpenseListView;

            var popUpExpense = new PopUpDetailExpense(itemList);

            popUpExpense.CallbackEventHandlerExpense += CallbackEventHandlerExpense;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUpExpense, true);
        }
        private void CallbackEventHandlerExpense(object sender, ExpenseView e)
        {
            // After a pop-up reports back, the list is rebuilt from the first page. This path
            // leaves _loadVersion unchanged.
            _page = 1;

            _list.Clear();

            ImageLoading.IsVisible = true;
            LW.IsVisible = false;
            LabelEmpty.IsVisible = LW.IsVisible;
            StackLayoutHeader.IsVisible = true;
            ImageNew.IsVisible = true;
            FrameValueMonth.IsVisible = true;

            LoadS();
        }

        private async void TapGestureRecognizerNewExpense_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var popUpExpense = new PopUpDetailExpense(new ExpenseListView { New = true });

            popUpExpense.CallbackEventHandlerExpense += CallbackEventHandlerExpense;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUpExpense, true);
        }

        private async void LW_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = LW.ItemsSource as IList;

            // Only the appearance of the last row triggers the next page, which gives
            // scroll-to-load.
            if (items != null && e.Item == items[items.Count - 1])
            {
                LoadHistoy();
            }
        }
        private async void TapGestureRecognizerNext_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            _atualDate = _atualDate.AddMonths(1);

            UpdateMonth();

            // Invalidates any load still running for the old month before the list is cleared.
            _loadVersion++;
            _page = 1;
            _list.Clear();

            await LoadS();
        }
        private async void TapGestureRecognizerPrev_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            _atualDate = _atualDate.AddMonths(-1);

            UpdateMonth();

            _loadVersion++;
            _page = 1;
            _list.Clear();

            await LoadS();

        }
        private void UpdateMonth()
        {							
            LabelMesAtual.Text = $"{_atualDate.GetNameMonth().Capitalize()} {_atualDate.Year}";
            // AddMonths clamps the day, so from the 31st the next label still names the following
            // month, not the one after it.
            LabelMesNext.Text = _atualDate.AddMonths(1).GetNameMonthAbbreviate().Capitalize();
            LabelMesPrev.Text = _atualDate.AddMonths(-1).GetNameMonthAbbreviate().Capitalize();
        }          
        private void RefreshTotal()
        {
            LabelValueMonth.Text = _l.Data.ValueMonth.FormatBRLNoSign();
            LabelQuantityMonth.Text = _l.Data.TotalRows.ToString();

            // An empty month hides the list and the total frame and shows LabelEmpty instead.
            LW.IsVisible = _list.Any();
            // ItemsSource points at _list itself, so later Adds reach the screen through the
            // collection's change notifications.
            LW.ItemsSource = _list;

            ImageLoading.IsVisible = false;
            LabelEmpty.IsVisible = !LW.IsVisible;

            StackLayoutHeader.IsVisible = true;
            ImageNew.IsVisible = true;
            FrameValueMonth.IsVisible = LW.IsVisible;
        }
    }
}
