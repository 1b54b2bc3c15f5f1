/*
 * Shows a popup list of clients that the user can page through and search, then reports the chosen
 * client through an event and closes. Pages come from RepositoryClient, either as a full list or
 * filtered by the search text, and are appended to one shared collection. The shared offset
 * advances after each page, and scrolling to the last row loads the next page. Changing the search
 * text resets the offset and the collection before loading again. A new client can be created from
 * here, and saving it reloads the list.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Repository;
using _belleno.View.Commercial;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectClient : _belleno.Common.ViewBasePopUp
    {
        protected Client _entity;
        RepositoryClient _repository = new RepositoryClient();
        /// <summary>
        /// This is the one collection bound to the list view; each page is appended to it instead
        /// of replacing it.
        /// </summary>
        ObservableCollection<Client> _list = new ObservableCollection<Client>();
        /// <summary>
        /// Besides showing the "all" option, this flag decides whether rows are marked as the
        /// client currently set in the session filters.
        /// </summary>
        private bool _showButtonAll;


        /// <summary>
        /// Raised with the tapped client, or with null when the "all" option is chosen, so
        /// subscribers must handle null.
        /// </summary>
        public event EventHandler<Client> CallbackEventHandlerPopUpSelectClient;


        public PopUpSelectClient(bool showButtonNew = true, bool showButtonAll = false, string header = "Selecione o cliente")
        {
            InitializeComponent();

            LabelHeader.Text = header;

            BindingContext = Session.Dashboard;

            _showButtonAll = showButtonAll;

            // Leaves a 40-unit margin, so a screen width of 400 gives a 360-wide popup.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 40;

            FrameNew.IsVisible = showButtonNew;
            FrameAll.IsVisible = showButtonAll;

            // The first page is requested from the constructor, before the popup appears.
            Load();

            Appearing += (sender, e) => {
                EntrySearch.Focus();
            };
        }

        //CARREGAR PRIMEIRA VEZ

        private async void Load()
        {
            _list.Clear();
            // The offset must go back to 0 so the first page starts at the first row.
            _offset = 0;

            await UpdateList();
        }

        // CARREGAR DEMAIS

        private async Task UpdateList()
        {
            // LoadListView appends the page synchronously, so the list is filled before it is
            // bound and the empty label is checked.
            LoadListView();

            LW.ItemsSource = _list;

            LabelSearchLWEmpty.IsVisible = (_list.Count == 0);                
        }

        //SELECIONAR

        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var frame = sender as Frame;
            // Each row is a Frame whose BindingContext is the Client it shows.
            var obj = frame.BindingContext;
            Client entity = obj as Client;

            CallbackEventHandlerPopUpSelectClient?.Invoke(this, entity);

            Back();
        }

        private async void CallbackEventClientSave(object sender, Client e)
        {
            // With mobile data on, the list reloads without the search filter; otherwise it
            // reloads with the current search text by calling the text-changed handler with that
            // same text as both old and new value.
            if (Session.Dashboard.MobileDataOn)
            {
                Load();
            }
            else
            {
                _offset = 0;
                _list.Clear();

                if(string.IsNullOrEmpty(EntrySearch.Text))
                {
                    UpdateList();
                }
                else
                {
                    Entrysearchr_TextChanged(this, new TextChangedEventArgs(EntrySearch.Text, EntrySearch.Text));
                }
            }
        }

        //NOVO CLIENTE

        private async void TapGestureRecognizerNewClient_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // A new client starts flagged as New and with the legal-entity client type.
            PopUpDetailClient _detailsClient = new PopUpDetailClient(new Client { New = true, ClientType = EClientType.LegalEntity });
            // Subscribing here makes saving the new client refresh this list.
            _detailsClient.CallbackEventClientSave += CallbackEventClientSave;

            await PopupNavigation.Instance.PushAsync(_detailsClient);
        }

        // V2 - COM PAGINAÇÃO . PESQUISAS    

        private void Entrysearchr_TextChanged(object sender, TextChangedEventArgs e)
        {
            _searchr = e.NewTextValue;

            _offset = 0;
            _list.Clear();

            // The source is detached while the collection is refilled and bound again afterwards.
            LW.ItemsSource = null;

            LoadListViewsearch();

            LW.ItemsSource = _list;

            LabelSearchLWEmpty.IsVisible = (_list.Count == 0);
        }
               
        //RODAPE

        private void LW_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = LW.ItemsSource as System.Collections.IList;
            // When the last loaded row appears, the next page is fetched, using the search query
            // if the entry has text.
            if (items != null && e.Item == items[items.Count - 1])
            {
                if (!string.IsNullOrEmpty(EntrySearch.Text))
                {
                    LoadListViewsearch();
                }
                else
                {
                    LoadListView();
                }

                Task.Delay(250);
            }
        }


        public void LoadListView()
        {
            var list = _repository.GetAll(_rowCount, _offset, "Name", true); 

            foreach (var item in list)
            {
                item.IsCurrent = _showButtonAll ? Session.FiltersView.ClientId.Value == item.ClientId : false;
                _list.Add(item);
            }

            // With a row count of 20, the offset goes 0, 20, 40 after each page, even when fewer
            // rows were returned.
            _offset = _offset + _rowCount;
        }

        public void LoadListViewsearch()
        {
            var list = _repository.Select(_searchr, _rowCount, _offset, "Name", true);

            foreach (var item in list)
            {
                item.IsCurrent = _showButtonAll ? Session.FiltersView.ClientId.Value == item.ClientId : false;

                _list.Add(item);
            }

            _offset = _offset + _rowCount;
        }

        private async void TapGestureRecognizerSearch_Tapped(object sender, EventArgs e)
        {
            await Task.Delay(150);
            // This only resets paging and focuses the entry; the list reloads when the text
            // changes.
            _offset = 0;
            EntrySearch.Focus();
        }

        private async void TapGestureRecognizerAll_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Null stands for the "all clients" choice.
            CallbackEventHandlerPopUpSelectClient?.Invoke(this, null);

            Back();
        }
    }
}
