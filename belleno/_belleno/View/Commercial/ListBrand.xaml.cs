/*
 * Shows a list of brands read from the local repository, refreshing it first from the brand API
 * when the session's dashboard has mobile data on. The constructor starts an async load that hides
 * the list and the new-brand button behind a loading image until the data is ready. Tapping a
 * brand, or the new-brand button, opens a detail popup whose callback reloads the list.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Repository;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListBrand : ViewBase
    {
        protected Brand _entity;
        private Repository<Brand> _repository = new Repository<Brand>();

        public ListBrand()
        {
            InitializeComponent();

            Load();
        }

        private async void Load()
        {
            // The list and new button stay hidden until loading finishes.
            LW.IsVisible = false;
            ImageNew.IsVisible = false;
            ImageLoading.IsVisible = true;

            if (Session.Dashboard.MobileDataOn)
            {
                await LoadOnline();
            }
            else
            {
                ImageLoading.IsVisible = false;

                await UpdateList();
            }

            // The new-brand button appears only after loading and only when the dashboard grants
            // access.
            ImageNew.IsVisible = Session.Dashboard.HasAccess;
        }

        private async Task LoadOnline()
        {
            await Task.Delay(1000);

            var serviceBrandApi = new ServiceBrandApi();

            var result = await serviceBrandApi.GetBrand();
            // On a failed sync an error alert is shown, but the list is still filled from whatever
            // is stored locally.
            if (!result)
            {
                await _messages.Show("Ocorreu um erro ao atualizar os dados. Verifique sua conexão e tente novamente", true, ETypeAlert.Error, 1);
            }

            ImageLoading.IsVisible = false;

            UpdateList();
        }

        private async Task UpdateList()
        {
            var listBrand = _repository.GetAll("Name", false);

            // The empty-state label and the list are mutually exclusive.
            LabelSearchLWEmpty.IsVisible = !listBrand.Any();
            LW.IsVisible = listBrand.Any(); 

            LW.ItemsSource = listBrand.ToList();
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var brand = e.Item as Brand;

            (sender as ListView).SelectedItem = null;

            var popUpDetailBrand = new PopUpDetailBrand(brand);
            // Subscribing lets the popup trigger a list reload when its callback fires.
            popUpDetailBrand.CallbackEventHandlerBrand += CallbackEventHandlerBrand;

            await PopupNavigation.Instance.PushAsync(popUpDetailBrand);
        }

        private void CallbackEventHandlerBrand(object sender, Brand e)
        {
            UpdateList();
        }

        private async void TapGestureRecognizerNewBrand_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // New set to true hands the popup a blank brand to create rather than an existing one.
            var popUpDetailBrand = new PopUpDetailBrand(new Brand() { New = true });
            popUpDetailBrand.CallbackEventHandlerBrand += CallbackEventHandlerBrand;

            await PopupNavigation.Instance.PushAsync(popUpDetailBrand);
        }
    }
}
