/*
 * Shows a paged, name-ordered list of products from a local repository, with a search mode and a
 * filter that keeps only active items. The constructor and the product popup's callback both go
 * through Load. When mobile data is on, Load first pulls products through the shared service and
 * refreshes the dashboard's stock and product counts, then fills the list. The plain and search
 * loaders share one list, offset and search term, so each fresh query clears the list and resets
 * the offset first, and scrolling to the last row appends the next page of whichever mode the
 * search bar's visibility selects. The _fire flag keeps checkbox changes from reloading until Load
 * finishes, unless LoadListView sets it sooner.
 */
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Model.Global;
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
    public partial class ListProduct : ViewBase
    {
        /// <summary>
        /// Every loader appends to this one collection, which is bound to LW once a load ends.
        /// </summary>
        private RepositoryProduct _repository = new RepositoryProduct();
        private ObservableCollection<Product> _list = new ObservableCollection<Product>();
        /// <summary>
        /// Lets LoadListView drop the active-only filter once, and only when the first page it
        /// loads is empty.
        /// </summary>
        private bool _first = true;
        /// <summary>
        /// This field is static, so every instance shares it. It is only created when mobile data
        /// is on: by the constructor, or by LoadOnline when a page opened offline reloads online.
        /// </summary>
        static ServiceProductApi _serviceProductApi;
        protected Product _entity;
        /// <summary>
        /// Gate for CheckBox_CheckedChanged; while false, changes to the box do not reload.
        /// </summary>
        bool _fire;
        public ListProduct()
        {
            InitializeComponent();

            // The page binds to the shared dashboard, so its bindings read session state such as
            // MobileDataOn and HasAccess.
            BindingContext = Session.Dashboard;
            if (Session.Dashboard.MobileDataOn)
            {
                _serviceProductApi = new ServiceProductApi(null);
            }

            Load();
        }

        /// <summary>
        /// Hides everything but the loading image and resets list and offset before either path
        /// fills page one. Being async void, callers such as CallbackEventProduct do not wait for
        /// it.
        /// </summary>
        private async void Load()
        {
            StackLayoutHeader.IsVisible = false;
            StackLayoutFooter.IsVisible = false;
            LW.IsVisible = false;
            ImageNew.IsVisible = false;
            ImageCatalog.IsVisible = false;
            StackLayoutSearch.IsVisible = false;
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

            // The new-product button appears only for users with access; the catalog button
            // appears on both paths.
            ImageNew.IsVisible = Session.Dashboard.HasAccess;
            ImageCatalog.IsVisible = true;
            _fire = true;
        }

        private async Task LoadOnline()
        {

            await Task.Delay(1000);

            // A page opened offline may have no service yet, so it is made here.
            if (_serviceProductApi == null)
            {
                _serviceProductApi = new ServiceProductApi(null);
            }

            await _serviceProductApi.GetProduct(false);

            // The counts and the list are read from the local repository only after the service
            // call completes.
            Session.Dashboard.QuantityStock = _repository.GetCountStock();
            Session.Dashboard.QuantityProduct = _repository.GetCount(true);

            ImageLoading.IsVisible = false;
            StackLayoutHeader.IsVisible = true;
            StackLayoutFooter.IsVisible = true;
            await UpdateList();

        }

        /// <summary>
        /// Loads the page at the current _offset, then shows the list, header and footer when it
        /// has rows, or the empty label when it has none.
        /// </summary>
        private async Task UpdateList()
        {
            LoadListView();

            _hasData = _list.Any();

            LW.IsVisible = _hasData;

            LW.ItemsSource = _list;
            StackLayoutHeader.IsVisible = _hasData;
            StackLayoutFooter.IsVisible = _hasData;

            LabelSearchLWEmpty.IsVisible = !_hasData;

        }

        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var ListvIewCells = sender as Frame;
            // Each cell's Frame carries its Product as BindingContext, so the tapped row's entity
            // comes from there.
            var repository = ListvIewCells.BindingContext;
            var entity = repository as Product;

            PopUpDetailProduct _popUp = new PopUpDetailProduct(entity, false);
            // The callback makes a save or change in the popup refresh this list.
            _popUp.CallbackEventProduct += CallbackEventProduct;
            await PopupNavigation.Instance.PushAsync(_popUp);
        }

        private async void TapGestureRecognizerNovoProduct_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // A blank product flagged New opens the same popup in create mode.
            PopUpDetailProduct _popUp = new PopUpDetailProduct(new Product() { New = true }, false);
            _popUp.CallbackEventProduct += CallbackEventProduct;
            await PopupNavigation.Instance.PushAsync(_popUp);
        }

        /// <summary>
        /// Online, the whole page reloads with a fresh service fetch. Offline, the list restarts
        /// from page one, either plain or, when search text exists, by replaying a text change
        /// whose old and new values are both the current text.
        /// </summary>
        private void CallbackEventProduct(object sender, Product e)
        {

            if (Session.Dashboard.MobileDataOn)
            {
                Load();
                return;
            }

            _offset = 0;
            _list.Clear();
            if (string.IsNullOrEmpty(EntrySearch.Text))
            {
                UpdateList();
                return;

            }

            Entrysearchr_TextChanged(this, new TextChangedEventArgs(EntrySearch.Text, EntrySearch.Text));
        }

        private async void Entrysearchr_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Fewer than two characters leaves the current rows as they are; for example "a" is
            // ignored while "ab" runs a search.
            if (e.NewTextValue == null || e.NewTextValue.Length < 2) { return; }

            _searchr = e.NewTextValue;
            _offset = 0;
            _list.Clear();
            this.LW.ItemsSource = null;

            LoadListViewsearch();

            _hasData = _list.Any();

            LW.IsVisible = _hasData;
            LW.ItemsSource = _list;

            LabelSearchLWEmpty.IsVisible = !_hasData;
        }

        private void LW_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Pagination
            var items = this.LW.ItemsSource as IList;
            // Compares the appearing row with the last bound row by reference; only reaching the
            // end appends another page.
            if (items != null && e.Item == items[items.Count - 1])
            {
                if (StackLayoutSearch.IsVisible) { LoadListViewsearch(); }
                else { LoadListView(); }

                Task.Delay(250);
            }
        }

        /// <summary>
        /// Fetches _rowCount rows from _offset ordered by Name, keeping only active rows while the
        /// box is checked. If _rowCount were 20, successive calls would read offsets 0, 20, 40.
        /// </summary>
        public void LoadListView()
        {
            var resultList = _repository.GetAll(_rowCount, _offset, "Name", false);

            foreach (var i in resultList.Where(ew => ew.Active || !CheckBoxActives.IsChecked))
            {
                _list.Add(i);
            }

            // If the first filtered page is empty, the box is unchecked once; with _fire set, that
            // change reloads page one without the active filter. The offset is not advanced here
            // since the reload resets it.
            if (!_list.Any() && _first)
            {
                _first = false;
                _fire = true;
                CheckBoxActives.IsChecked = false;
            }
            else { _offset += _rowCount; }
        }

        /// <summary>
        /// Queries the Name column with _searchr; the offset advances on every call, even when no
        /// rows come back.
        /// </summary>
        public void LoadListViewsearch()
        {
            var resutltList = _repository.Select("Name", _searchr, _rowCount, _offset, "Name", false);

            foreach (var i in resutltList.Where(ew => ew.Active || !CheckBoxActives.IsChecked))
            {
                _list.Add(i);
            }

            _offset += _rowCount;
        }

        private void TapGestureRecognizerBackSearch_Tapped(object sender, EventArgs e)
        {
            StackLayoutHeader.IsVisible = true;
            StackLayoutSearch.IsVisible = false;
            // The search text is cleared here. That change is ignored by the search handler
            // because it is shorter than 2 characters, so the term is dropped here: paging in a
            // search bar opened again must not continue it.
            EntrySearch.Text = string.Empty;
            _searchr = null;
            LabelSearchLWEmpty.IsVisible = false;
            KeyboardDevice.HideKeyboard();
            // The search rows are dropped so the full list starts again from its first page.
            _offset = 0;
            _list.Clear();
            UpdateList();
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
            // Ignores changes made before the first load, such as the initial state set from XAML.
            if (!_fire) { return; }

            _offset = 0;
            _list.Clear();
            this.LW.ItemsSource = null;

            // While the search bar is shown, the search runs again under the new filter, as paging
            // does. Otherwise both branches fetch the same first page. A checked box keeps only
            // active items, and an unchecked box keeps all of them.
            if (StackLayoutSearch.IsVisible) { LoadListViewsearch(); }
            else if (e.Value == true)
            {
                var resultList = _repository.GetAll(_rowCount, _offset, "Name", false);

                foreach (var i in resultList.Where(ew => ew.Active))
                {
                    _list.Add(i);
                }

                _offset += _rowCount;
            }
            else
            {
                var resultList2 = _repository.GetAll(_rowCount, _offset, "Name", false);

                foreach (var i in resultList2)
                {
                    _list.Add(i);
                }

                _offset += _rowCount;
            }


            _hasData = _list.Any();

            LW.IsVisible = _hasData;
            LW.ItemsSource = _list;

            LabelSearchLWEmpty.IsVisible = !_hasData;
            StackLayoutHeader.IsVisible = _hasData;
            // An open search bar stays shown only while it has results; a hidden one stays hidden.
            StackLayoutSearch.IsVisible = (StackLayoutSearch.IsVisible ? _hasData : false);
        }

        private void TapGestureRecognizerCheckBoxActives_Tapped(object sender, EventArgs e)
        {
            // Toggling the box raises CheckedChanged, which reloads under the new filter.
            CheckBoxActives.IsChecked = !CheckBoxActives.IsChecked;
        }

        private async void TapGestureRecognizerPhoto_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var image = sender as Image;
            // Each photo image holds its product's Guid as text in AutomationId, which is matched
            // against the loaded rows.
            var product = _list.Where(ew => ew.ProductId == Guid.Parse(image.AutomationId)).FirstOrDefault();

            // With no photos at all, no viewer opens; otherwise photos are added in the order 1,
            // 2, 3.
            if (!product.HasPhoto1 && !product.HasPhoto2 && !product.HasPhoto3) { return; }

            var listPhoto = new List<PhotoView>();

            if (product.HasPhoto1) { listPhoto.Add(new PhotoView() { Source = product.Photo1 }); }
            if (product.HasPhoto2) { listPhoto.Add(new PhotoView() { Source = product.Photo2 }); }
            if (product.HasPhoto3) { listPhoto.Add(new PhotoView() { Source = product.Photo3 }); }

            await PopupNavigation.Instance.PushAsync(new PopUpPhoto(null, null, false, listPhoto));
        }

        private async void TapGestureRecognizerCatalog_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            try
            {
                // Errors in the catalog result are joined with commas and shown; otherwise r.Data
                // is shared through the system share sheet with Portuguese text.
                var r = await _serviceProductApi.GetCatalog();

                if (r.Errors.Any())
                {
                    await _messages.Show(string.Join(",", r.Errors.ToArray()), true, _belleno.Common.Enums.ETypeAlert.Error, 1, false, false);
                    return;
                }

                await Xamarin.Essentials.Share.RequestAsync("Acesse aqui o nosso catálogo: " + r.Data, "Nosso catálogo de produtos");
            }
            catch
            {
                await _messages.Show("Não foi possível compartilhar o catálago. Tente novamente", true, _belleno.Common.Enums.ETypeAlert.Error, 1, false, false);
            }
        }

        void TapGestureRecognizerShowInactive_Tapped(System.Object sender, System.EventArgs e)
        {
            // Only a change of value raises CheckedChanged, so an already unchecked box reloads
            // nothing.
            CheckBoxActives.IsChecked = false;
        }
    }
}
