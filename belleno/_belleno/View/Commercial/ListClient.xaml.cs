/*
 * Shows clients from the local repository in pages, with an active-only checkbox, a text search
 * and a filter popup. Load hides the layout and resets paging. With mobile data on, it first pulls
 * clients from the remote service and then reads local rows; otherwise it reads local rows at
 * once. _list, _offset and _fire are shared by every handler: each reload clears _list and sets
 * _offset to zero, each page read adds _rowCount, and _fire keeps the checkbox handler quiet while
 * the page sets the box itself. Saving in a detail popup, or a release reported by the pendency
 * popup, reloads through LoadS.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Financial;
using _belleno.View.Global;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListClient : _belleno.Common.ViewBase
    {
        protected Client _entity;

        /// <summary>
        /// Every list read goes through this local store: paging, search and the client count.
        /// </summary>
        private readonly RepositoryClient _repository = new RepositoryClient();
        /// <summary>
        /// This is created only when mobile data is on: by the constructor, or by LoadOnline, its
        /// only user, when a page opened offline reloads online.
        /// </summary>
        private static ServiceClientApi _serviceProductApi;
        /// <summary>
        /// Used only by the pendency tap to fetch a client's receivables.
        /// </summary>
        private readonly ServiceAccountsReceivableApi _serviceAccountsReceivableApi = new ServiceAccountsReceivableApi();

        /// <summary>
        /// The single collection bound to LW. Reloads clear it and paging appends to it, so the
        /// list view grows in place.
        /// </summary>
        private readonly ObservableCollection<Client> _list = new ObservableCollection<Client>();

        /// <summary>
        /// While false, CheckBox_CheckedChanged returns at once. It becomes true after the first
        /// load, in the empty-first-page case and when search closes. Typing a search sets it to
        /// false.
        /// </summary>
        private bool _fire;
        /// <summary>
        /// Lets the empty-first-page fallback in LoadListView run only once per page instance.
        /// </summary>
        private bool _first = true;

        #region Construtor
        public ListClient()
        {
            InitializeComponent();

            BindingContext = Session.Dashboard;

            if (Session.Dashboard.MobileDataOn)
            {
                _serviceProductApi = new ServiceClientApi();
            }

            // Load is async void, so the constructor returns before any rows arrive, and the
            // loading image stays up until then.
            Load();
        }
        #endregion

        #region Carregamento
        private async void Load()
        {
            StackLayoutHeader.IsVisible = false;
            StackLayoutFooter.IsVisible = false;
            LW.IsVisible = false;
            ImageLoading.IsVisible = true;
            _list.Clear();
            _offset = 0;

            if (Session.Dashboard.MobileDataOn)
            {
                await LoadOnline();
            }
            else
            {
                ImageLoading.IsVisible = false;
                StackLayoutHeader.IsVisible = true;
                StackLayoutFooter.IsVisible = true;
                await UpdateList();
            }

            // Set only after the first load, so the checkbox handler ignores any change to the box
            // made while loading.
            _fire = true;
        }
        private async Task LoadOnline()
        {
            await Task.Delay(1000);

            // A page opened offline may have no service yet, so it is made here.
            if (_serviceProductApi == null)
                _serviceProductApi = new ServiceClientApi();

            await _serviceProductApi.GetClient();

            // Refreshes the dashboard count from the local repository once the remote fetch has
            // finished.
            Session.Dashboard.QuantityClients = _repository.GetCount(true);

            ImageLoading.IsVisible = false;

            StackLayoutHeader.IsVisible = true;
            StackLayoutFooter.IsVisible = true;

            UpdateList();
        }
        private async Task UpdateList()
        {
            // Appends the next page to _list and advances _offset. The visibility settings below
            // then follow whether any row is in the list.
            LoadListView();

            _hasData = _list.Any();
            LW.IsVisible = _hasData;
            LW.ItemsSource = _list;
            StackLayoutHeader.IsVisible = _hasData;
            StackLayoutFooter.IsVisible = _hasData;
            LabelSearchLWEmpty.IsVisible = !_hasData;
        }
        #endregion

        #region Eventos
        /// <summary>
        /// The tapped frame's BindingContext is the client. Marking it not new makes the popup edit
        /// the existing client, and a save reloads the list.
        /// </summary>
        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var objeto = (sender as Frame).BindingContext;

            var entity = objeto as Client;

            entity.New = false;

            var popUpCientNew = new PopUpDetailClient(entity);

            popUpCientNew.CallbackEventClientSave += CallbackEventClientSave;

            await PopupNavigation.Instance.PushAsync(popUpCientNew);
        }
        private void CallbackEventClientSave(object sender, Client e)
        {
            LoadS();
        }
        /// <summary>
        /// Online, the reload goes through Load and so fetches from the service again. Offline,
        /// only the first local page is read again.
        /// </summary>
        private void LoadS()
        {
            if (Session.Dashboard.MobileDataOn)
            {
                Load();
            }
            else
            {
                _offset = 0;

                _list.Clear();
                UpdateList();
            }
        }
        private async void TapGestureRecognizerNewClient_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // A new client starts as a legal entity, with New set so the popup treats it as a
            // creation.
            var newClient = new Client { New = true, ClientType = EClientType.LegalEntity };
            var popUpCientNew = new PopUpDetailClient(newClient);
            popUpCientNew.CallbackEventClientSave += CallbackEventClientSave;

            await PopupNavigation.Instance.PushAsync(popUpCientNew);
        }
        private void LW_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Paging runs only when the last bound item appears. While ItemsSource is null during
            // a rebuild, the type test fails and nothing loads. Example: if _rowCount were 20, the
            // first page leaves _offset at 20, so showing item 20 reads rows 20 to 39.
            if (!(LW.ItemsSource is System.Collections.IList collection) || e.Item != collection[collection.Count - 1])
                return;

            // While a search or a filter is active, keep paging through its results instead of the
            // full list, so both modes share _offset.
            if (Session.FiltersView.Filtered || StackLayoutSearch.IsVisible)
            {
                LoadListViewsearch();
            }
            else
            {
                LoadListView();
            }


            Task.Delay(250);
        }
        public void LoadListView()
        {
            // Reads one page ordered by Name. The filter drops inactive rows when the box is
            // checked, so a page may add fewer than _rowCount rows.
            var rows = _repository.GetAll(_rowCount, _offset, "Name", false);

            foreach (var row in rows.Where(ew => ew.Active || !CheckBoxActives.IsChecked))
            {
                _list.Add(row);
            }

            // If the very first page shows nothing (for example, every client is inactive and the
            // box is checked), the box is unchecked once. _fire is set first so that
            // CheckBox_CheckedChanged reloads with inactive rows included. Returning leaves
            // _offset unadvanced.
            if (!_list.Any() && _first)
            {
                _first = false;
                _fire = true;
                CheckBoxActives.IsChecked = false;

                return;
            }

            _offset += _rowCount;
        }
        public void LoadListViewsearch()
        {
            // Search pages combine the filter's client id, the typed text and the filter's user
            // id. They keep the same active-only rule as the full list.
            var rows = _repository.Select(Session.FiltersView.ClientId, _searchr, _rowCount, _offset, Session.FiltersView.ApplicationUserId);

            foreach (var row in rows.Where(ew => ew.Active || !CheckBoxActives.IsChecked))
            {
                _list.Add(row);
            }

            _offset += _rowCount;
        }
        protected async void TapGestureRecognizerPendency_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var objeto = (sender as Label).BindingContext;

            LW.SelectedItem = null;

            // The row's loading flag is raised for the whole request and cleared after the popup
            // closes or the warning is shown.
            var data = objeto as Client;
            data.IsVisibleLoading = true;

            await Task.Delay(250);

            var response = await _serviceAccountsReceivableApi.GetListDetailByClientId(data.ClientId);

            if (response.Errors.Any())
            {
                // All error messages are joined with spaces into one warning. The popup opens only
                // when there are no errors.
                await _messages.Show(string.Join(" ", response.Errors.Select(ew => ew).ToArray()), true, ETypeAlert.Warning);
            }
            else
            {
                var PopUpAccountsReceivableReleasePendency = new PopUpAccountsReceivableReleasePendency(response, data.HasPendency);
                PopUpAccountsReceivableReleasePendency.CallbackEventHandlerAccountsReceivableReleasePendency += CallbackEventHandlerAccountsReceivableReleasePendency;

                await PopupNavigation.Instance.PushAsync(PopUpAccountsReceivableReleasePendency);
            }

            await Task.Delay(250);
            data.IsVisibleLoading = false;
        }

        private async void CallbackEventHandlerAccountsReceivableReleasePendency(object sender, bool e)
        {
            // The list reloads only when the popup reports true.
            if (e)
            {
                LoadS();
            }
        }
        private async void TapGestureRecognizerFilter_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var popUp = new PopUpFilter(ETypeFilter.Client);
            popUp.CallbackEventArgsFilterGlobal += CallbackEventArgsFilterGlobal;

            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private async void CallbackEventArgsFilterGlobal(object sender, EventArgs e)
        {
            // A new filter restarts the search pages from zero. ItemsSource is null during the
            // rebuild, so item appearance cannot trigger paging halfway through.
            _offset = 0;

            _list.Clear();

            LW.ItemsSource = null;

            LoadListViewsearch();

            _hasData = _list.Any();

            LW.IsVisible = _hasData;

            LW.ItemsSource = _list;

            LabelSearchLWEmpty.IsVisible = !_hasData;
        }
        private void TapGestureRecognizerCheckBoxActives_Tapped(object sender, EventArgs e)
        {
            // Toggling the box raises CheckedChanged, which does the actual reload.
            CheckBoxActives.IsChecked = !CheckBoxActives.IsChecked;
        }
        private async void TapGestureRecognizerSearch_Tapped(object sender, EventArgs e)
        {
            StackLayoutHeader.IsVisible = false;
            StackLayoutSearch.IsVisible = true;

            await Task.Delay(150);

            EntrySearch.Focus();
        }
        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (!_fire)
                return;

            _offset = 0;

            _list.Clear();

            LW.ItemsSource = null;

            // A checked box keeps only the active rows of the first page. An unchecked box keeps
            // them all. Both paths advance _offset by one page.
            if (e.Value)
            {
                var rows = _repository.GetAll(_rowCount, _offset, "Name", false);

                foreach (var row in rows.Where(ew => ew.Active))
                {
                    _list.Add(row);
                }

                _offset += _rowCount;
            }
           
            else
            {
                var row = _repository.GetAll(_rowCount, _offset, "Name", false);

                foreach (var ew in row)
                {
                    _list.Add(ew);
                }

                _offset += _rowCount;
            }

            _hasData = _list.Any();

            LW.IsVisible = _hasData;

            LW.ItemsSource = _list;

            LabelSearchLWEmpty.IsVisible = !_hasData;
            StackLayoutHeader.IsVisible = _hasData;
            // The search bar stays open only if rows were found; otherwise it closes.
            StackLayoutSearch.IsVisible = StackLayoutSearch.IsVisible ? _hasData : false;
        }

        private void TapGestureRecognizerBackSearch_Tapped(object sender, EventArgs e)
        {

            StackLayoutHeader.IsVisible = true;

            StackLayoutSearch.IsVisible = false;

            // Clearing the text raises TextChanged with an empty value, which the length check
            // ignores, so the term is dropped here: a later filter must not search for it. _fire
            // is then restored so the checkbox works again.
            EntrySearch.Text = string.Empty;
            _searchr = null;

            LabelSearchLWEmpty.IsVisible = false;

            KeyboardDevice.HideKeyboard();

            _fire = true;

            // The search rows are dropped so the full list starts again from its first page.
            _offset = 0;
            _list.Clear();
            UpdateList();
        }
        private async void Entrysearchr_TextChanged(object sender, TextChangedEventArgs e)
        {
            // _fire is cleared before the box is unchecked, so inactive clients show in search
            // results without the checkbox handler reloading the full list.
            _fire = false;
            CheckBoxActives.IsChecked = false;

            // Text shorter than two characters, for example "a", does not search. "ab" runs a new
            // search from offset zero.
            if (e.NewTextValue == null || e.NewTextValue.Length < 2)
                return;

            _searchr = e.NewTextValue;
            _offset = 0;

            _list.Clear();

            // ItemsSource is detached while _list is rebuilt, the same way as after a filter.
            LW.ItemsSource = null;

            LoadListViewsearch();

            _hasData = _list.Any();

            LW.IsVisible = _hasData;

            LW.ItemsSource = _list;

            LabelSearchLWEmpty.IsVisible = !_hasData;
        }
        #endregion
    }
}
