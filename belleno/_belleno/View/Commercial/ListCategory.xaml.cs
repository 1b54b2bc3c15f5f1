/*
 * Shows a list of categories from local storage, using Name for ordering, and lets the user open
 * or create one in a popup. While the page loads, the list and the new-category image are hidden
 * and a loading image is shown. If mobile data is on, the page first calls the category service,
 * and only then reads the local data. Any popup it opens reloads the list through a shared
 * callback.
 */
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Repository;
using _belleno.Service;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListCategory : _belleno.Common.ViewBase
	{
        protected Category _entity;

        Repository<Category> _repository = new Repository<Category>();

        public ListCategory ()
		{
            InitializeComponent();
            Load();
        }

        private async void Load()
        {
            LW.IsVisible = false;
            ImageNew.IsVisible = false;
            ImageLoading.IsVisible = true;

            if (_belleno.Common.Session.Dashboard.MobileDataOn)
                await LoadOnline();
            else
            {
                ImageLoading.IsVisible = false;
                await UpdateList();
            }

            // The new-category image appears only after loading ends, and only if the session
            // grants access.
            ImageNew.IsVisible = _belleno.Common.Session.Dashboard.HasAccess;
        }

        private async Task LoadOnline()
        {
            await Task.Delay(1000);

            var serviceApi = new ServiceCategoryApi();
            var SyncBank = await serviceApi.GetCategory();

            // If the service fails, the user sees an error, but the list is still filled from
            // whatever is stored locally.
            if (!SyncBank)
                await _messages.Show("Ocorreu um erro ao atualizar os dados. Verifique sua conexão e tente novamente", true, ETypeAlert.Error, 1);

            ImageLoading.IsVisible = false;

            UpdateList();
        }

        private async Task UpdateList()
        {

            var dataSource = _repository.GetAll("Name", false);

            // These two flags are opposites, so either the empty-list label or the list is
            // visible, never both.
            LabelSearchLWEmpty.IsVisible = !dataSource.Any();
            LW.IsVisible = dataSource.Any();
            LW.ItemsSource = dataSource.ToList();

        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var i = e.Item as Category;

            (sender as ListView).SelectedItem = null;

            var popUp = new PopUpDetailCategory(i);
            popUp.CallbackEventHandlerCategory += CallbackEventHandlerCategory;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventHandlerCategory(object sender, Category e)
        {
            UpdateList();
        }

        private async void TapGestureRecognizerNewCategory_TappedAsync(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // New is set to true so the popup treats this as a category to create, not one to
            // edit.
            var popUp = new PopUpDetailCategory(new Category {  New = true });
            popUp.CallbackEventHandlerCategory += CallbackEventHandlerCategory;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUp);
        }
    }
}
