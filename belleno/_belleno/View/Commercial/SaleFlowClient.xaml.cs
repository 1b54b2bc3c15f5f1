/*
 * Shows a paged, searchable list of clients from the local repository and starts or continues a
 * sale for the one the user picks. It can also create a client or show a client's pending
 * receivables. Before loading, the constructor either syncs sale data from the API (when mobile
 * data is on) or loads straight away; both routes end in LoadData. Paging state lives in _list,
 * _offset and _searchr. Every page load appends rows and advances _offset by _rowCount, so each
 * reset clears _list and zeroes _offset together. Picking a client writes it into
 * Session.SaleCurrent and pushes the next modal page, chosen by the two constructor flags.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.CustomRenderers;
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Financial;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    // ReSharper disable once RedundantExtendsListEntry
    public partial class SaleFlowClient : ViewBase
    {
        private readonly RepositoryClient _repositoryClient = new RepositoryClient();
        protected Client _entity;
        private readonly ObservableCollection<Client> _list = new ObservableCollection<Client>();
        private readonly ServiceAccountsReceivableApi _serviceAccountsReceivableApi = new ServiceAccountsReceivableApi();
        /// <summary>
        /// When true, picking a client only attaches it to the current sale and opens the summary
        /// page instead of starting a new sale.
        /// </summary>
        private readonly bool _backToResume;
        /// <summary>
        /// When true, the page picks a client for a standalone bank slip: the title changes and
        /// selection goes straight to the payment condition page with no pendency check.
        /// </summary>
        private readonly bool _looseBankSlip;

        public SaleFlowClient(bool backToResume = false, bool looseBankSlip = false)
        {
            InitializeComponent();

            _backToResume = backToResume;
            _looseBankSlip = looseBankSlip;

            LabelTitle.Text = _looseBankSlip ? "Boleto" : "Cliente";

            // Online, the loading image stays visible until LoadOnline finishes its sync; offline,
            // the header and new-client button show at once.
            if (Session.Dashboard.MobileDataOn)
            {
                LoadOnline();
            }
            else
            {
                ImageLoading.IsVisible = false;
                StackLayoutHeader.IsVisible = true;
                ImageNew.IsVisible = true;
                LoadData();
            }
        }

        /// <summary>
        /// A failed sync only shows a warning; the page still loads whatever the local repository
        /// holds.
        /// </summary>
        private async void LoadOnline()
        {
            await Task.Delay(250);
            var sa = new ServiceApi();
            var response = await sa.GetAllDataSaleOnline();
            if (!response)
            {
                await _messages.Show("Erro ao atualizar os clientes. Verifique sua conexão e tente novamente.", true,
                    ETypeAlert.Warning, 2);
            }
            ImageLoading.IsVisible = false;
            StackLayoutHeader.IsVisible = true;
            ImageNew.IsVisible = true;
            await LoadData();
        }

        /// <summary>
        /// Has no awaits, so it runs synchronously. With search text present it replays the search
        /// handler so a reload keeps the filter, though a one-character text is ignored there and
        /// leaves the list as it was.
        /// </summary>
        private async Task LoadData()
        {
            if (string.IsNullOrEmpty(EntrySearch.Text))
            {
                UpdateList();
            }
            else
            {
                Entrysearchr_TextChanged(this, new TextChangedEventArgs(EntrySearch.Text, EntrySearch.Text));
            }
        }

        /// <summary>
        /// Appends the next page to _list rather than replacing it, so callers wanting a fresh list
        /// clear _list and zero _offset first.
        /// </summary>
        private void UpdateList()
        {
            LoadListView();
            _hasData = _list.Any();
            LW.IsVisible = _hasData;
            LabelSearchLWEmpty.IsVisible = !_hasData;
            LW.ItemsSource = _list;
        }

        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // The tap is wired on the row's Frame, whose BindingContext is the Client shown in
            // that row.
            var bc = (sender as Frame).BindingContext;
            var item = bc as Client;

            if (_looseBankSlip)
            {
                Session.SaleCurrent.ClientId = item.ClientId;
                Session.SaleCurrent.Client = item;
                await Navigation.PushModalAsync(new SaleFlowPaymentCondition(true));
                return;
            }

            // A sale is refused only when the client has a pendency and is not allowed to buy with
            // one.
            if (!item.AllowSaleWithPendency && item.HasPendency)
            {
                await _messages.Show(
                    $"Não está permitido venda para {item.Name} pois cliente possui pendência financeira. Entre em contato com o administrador da empresa",
                    true, ETypeAlert.Warning);
            }
            else
            {
                NewSale(item);
            }
        }

        private async void NewSale(Client c)
        {
            // The full client is reloaded from the repository by id; the tapped row object
            // supplies only the id.
            Client cliente = _repositoryClient.GetById(c.ClientId);

            if (_backToResume)
            {
                Session.SaleCurrent.ClientId = c.ClientId;
                Session.SaleCurrent.Client = cliente;

                await Navigation.PushModalAsync(new SaleFlowResume());
            }
            else
            {
                // Defaults are loaded first so the fields set below are not overwritten; with
                // NumberLastSale at 41 the new sale is numbered 42.
                Session.LoadDefaultValuesForSale();

                Session.SaleCurrent.ClientId = c.ClientId;
                Session.SaleCurrent.Client = cliente;
                Session.SaleCurrent.Number = Session.Dashboard.NumberLastSale + 1;

                // Uses as the default sale type the first type whose upper-cased name equals
                // "VENDA".
                TypeSale tipoVenda = Session.TypeSale.FirstOrDefault(ew => ew.Name.ToUpper() == "VENDA");
                Session.SaleCurrent.TypeSaleId = tipoVenda.TypeSaleId;
                Session.SaleCurrent.TypeSale = tipoVenda;

                await Navigation.PushModalAsync(new SaleFlowTypeSale());
            }
        }

        private async void Entrysearchr_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Texts shorter than two characters are ignored: "a" does nothing, "ab" starts a
            // search.
            if (e.NewTextValue == null || e.NewTextValue.Length < 2)
                return;

            // Each keystroke runs its own handler, so after this pause each one resets paging and
            // reloads with the text it received.
            await Task.Delay(250);

            _searchr = e.NewTextValue;
            _offset = 0;
            // The list is emptied and detached before refilling so the first page starts at offset
            // zero.
            _list.Clear();
            LW.ItemsSource = null;

            LoadListViewsearch();
            _hasData = _list.Any();
            LW.IsVisible = _hasData;
            LW.ItemsSource = _list;
            LabelSearchLWEmpty.IsVisible = !_hasData;
        }

        private void LW_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Infinite scroll: when the last row becomes visible, the next page loads in the
            // current mode, search or full list.
            var iNumberOfItems = (LW.ItemsSource as System.Collections.IList)?.Count;

            if (iNumberOfItems != null)
            {
                // With 20 rows loaded, only the appearance of the row at index 19 triggers a load.
                if (e.Item != (LW.ItemsSource as System.Collections.IList)[iNumberOfItems.Value - 1])
                    return;
                if (StackLayoutSearch.IsVisible)
                    LoadListViewsearch();
                else LoadListView();

                Task.Delay(250);
            }
        }

        public void LoadListView()
        {
            // Fetches _rowCount clients starting at _offset, passing "Name" to the repository.
            var entity = _repositoryClient.GetAll(_rowCount, _offset, "Name");

            foreach (var item in entity)
            {
                _list.Add(item);
            }

            _offset += _rowCount;
        }

        public void LoadListViewsearch()
        {
            // Same paging as LoadListView, but filtered by the stored search text _searchr.
            var entity = _repositoryClient.Select(_searchr, _rowCount, _offset, "Name");

            foreach (var item in entity)
            {
                _list.Add(item);
            }

            _offset += _rowCount;
        }

        /// <summary>
        /// Closing search restores the unfiltered list from its first page and hides the keyboard.
        /// </summary>
        private void TapGestureRecognizerBackSearch_Tapped(object sender, EventArgs e)
        {
            StackLayoutHeader.IsVisible = true;
            StackLayoutSearch.IsVisible = false;
            EntrySearch.Text = string.Empty;
            LabelSearchLWEmpty.IsVisible = false;
            _offset = 0;
            _list.Clear();
            LW.ItemsSource = null;
            UpdateList();
            KeyboardDevice.HideKeyboard();
        }

        /// <summary>
        /// Opening search only resets the offset; the list is not cleared until the text reaches
        /// two characters.
        /// </summary>
        private async void TapGestureRecognizerSearch_Tapped(object sender, EventArgs e)
        {
            StackLayoutHeader.IsVisible = false;
            StackLayoutSearch.IsVisible = true;
            EntrySearch.Text = string.Empty;
            await Task.Delay(150);

            _offset = 0;
            EntrySearch.Focus();
        }

        private async void TapGestureRecognizerNewClient_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // A new client starts as a legal entity flagged as created from a sale; its save
            // callback continues the flow.
            var popupNewEditClient = new PopUpDetailClient(new Client { New = true, ClientType = EClientType.LegalEntity, OriginNewSale = true });
            popupNewEditClient.CallbackEventClientSave += CallbackEventClientSave;

            await PopupNavigation.Instance.PushAsync(popupNewEditClient);
        }

        /// <summary>
        /// A freshly saved client skips the pendency check and goes straight on, like a tapped row.
        /// </summary>
        private async void CallbackEventClientSave(object sender, Client e)
        {
            if (_looseBankSlip)
            {
                Session.SaleCurrent.ClientId = e.ClientId;
                Session.SaleCurrent.Client = e;
                await Navigation.PushModalAsync(new SaleFlowPaymentCondition(true));
                return;
            }

            NewSale(e);
        }

        protected async void TapGestureRecognizerPendency_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // The tap comes from a Label inside the row; IsVisibleLoading shows that row's spinner
            // while receivables are fetched.
            var item = (sender as Label)?.BindingContext as Client;
            LW.SelectedItem = null;
            item.IsVisibleLoading = true;
            await Task.Delay(250);

            CleintAccountsReceivablePendency response =
                await _serviceAccountsReceivableApi.GetListDetailByClientId(item.ClientId);

            // Errors are joined with spaces into one warning. Otherwise a popup shows the details
            // along with whether the client has a pendency.
            if (response.Errors.Any())
            {
                await _messages.Show(string.Join(" ", response.Errors.Select(s => s).ToArray()), true,
                    ETypeAlert.Warning);
            }
            else
            {
                var popupAccountsReceivableReleasePendency = new PopUpAccountsReceivableReleasePendency(response, item.HasPendency);
                popupAccountsReceivableReleasePendency.CallbackEventHandlerAccountsReceivableReleasePendency += CallbackEventHandlerAccountsReceivableReleasePendency;
                await PopupNavigation.Instance.PushAsync(popupAccountsReceivableReleasePendency);
            }

            await Task.Delay(250);

            item.IsVisibleLoading = false;
        }

        private async void CallbackEventHandlerAccountsReceivableReleasePendency(object sender, bool e)
        {
            // When the popup reports true, the page resets and reloads exactly as the constructor
            // does, so the list reflects the client's new pendency state.
            if (e)
            {
                ImageLoading.IsVisible = true;
                StackLayoutHeader.IsVisible = false;
                ImageNew.IsVisible = false;
                LW.IsVisible = false;

                // Paging is reset before reloading so the refreshed list starts again from the
                // first page.
                _offset = 0;
                _list.Clear();
                LW.ItemsSource = null;

                if (Session.Dashboard.MobileDataOn)
                {
                    LoadOnline();
                }
                else
                {
                    ImageLoading.IsVisible = false;
                    StackLayoutHeader.IsVisible = true;
                    ImageNew.IsVisible = true;
                    LoadData();
                }
            }
        }
    }
}
