/*
 * Shows the locally stored PIX keys in a Xamarin.Forms list and opens a detail popup to view or
 * create one. Load runs from the constructor. When mobile data is on, it waits one second and
 * calls the key service before reading the repository. Otherwise it reads the repository only.
 * Both the item-tap and new-key handlers subscribe the same callback, so raising it from the popup
 * reloads the list.
 */
using _belleno.Common;
using _belleno.Model.Financial;
using _belleno.Repository;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListKeyPIX : ViewBase
    {
        Repository<KeyPIX> _repository = new Repository<KeyPIX>();

        ObservableCollection<KeyPIX> _list = new ObservableCollection<KeyPIX>();

        public ListKeyPIX()
        {
            InitializeComponent();

            Load();
        }

        async void Load()
        {
            LW.IsVisible = false;
            ImageNew.IsVisible = false;
            ImageLoading.IsVisible = true;

            _list.Clear();

            _offset = 0;

            // The online path fetches through the service first. The offline path skips the
            // network and lists whatever the repository already holds.
            if (Session.Dashboard.MobileDataOn)
                await LoadOnline();
            else
            {
                ImageLoading.IsVisible = false;

                await UpdateList();
            }

            // Both paths end here, so the new-key image appears only for sessions with access,
            // after loading finishes.
            ImageNew.IsVisible = Session.Dashboard.HasAccess;
        }

        async Task LoadOnline()
        {
            await Task.Delay(1000);

            var service = new ServiceKeyPIXAPI(null);
            await service.GetKeyPIX();

            ImageLoading.IsVisible = false;

            UpdateList();
        }

        async Task UpdateList()
        {
            var collection = _repository.GetAll();

            // Exactly one of the empty label or the list is visible. An empty repository shows
            // only the label.
            LabelSearchLWEmpty.IsVisible = !collection.Any();
            LW.IsVisible = collection.Any();

            LW.ItemsSource = collection.ToList();
        }

        async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The selection is cleared right after, so tapping the same row again still raises
            // this event.
            var item = e.Item as KeyPIX;

            (sender as ListView).SelectedItem = null;

            var popUpDetailKeyPIX = new PopUpDetailKeyPIX(item);
            popUpDetailKeyPIX.CallbackEventHandlerKeyPIX += CallbackEventHandlerKeyPIX;

            await PopupNavigation.Instance.PushAsync(popUpDetailKeyPIX);
        }

        void CallbackEventHandlerKeyPIX(object sender, EventArgs e)
        {
            if (Session.Dashboard.MobileDataOn)
                Load();
            else
            {
                _offset = 0;
                _list.Clear();

                UpdateList();
            }
        }

        async void TapGestureRecognizerNewKeyPIX_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The same detail popup receives a fresh record flagged New and Active instead of an
            // existing item.
            var popUpDetailKeyPIX = new PopUpDetailKeyPIX(new KeyPIX { New = true, Active = true });
            popUpDetailKeyPIX.CallbackEventHandlerKeyPIX += CallbackEventHandlerKeyPIX;

            await PopupNavigation.Instance.PushAsync(popUpDetailKeyPIX);
        }
    }
}
