/*
 * Lists salesmen and opens a popup to edit one or to create a new one. Loading hides the list,
 * shows a loading image, refreshes salesmen through the user API, then binds the repository's
 * salesmen to the list. Each popup's callback reruns that whole load.
 */
using System;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Repository;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Authentication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSalesman : ViewBase
    {        
        protected Salesman _entity;

        private readonly Repository<Salesman> _repository = new Repository<Salesman>();
        public ListSalesman()
        {
            InitializeComponent();                      
            // Load is async void, so the constructor returns before any data arrives, and the
            // loading image covers that gap.
            Load();
        }

        private async void Load()
        {
            LW.IsVisible = false;
            ImageNew.IsVisible = false;
            ImageLoading.IsVisible = true;

            await LoadOnline();
        }

        private async Task LoadOnline()
        {
            await Task.Delay(500);
            var api = new ServiceApplicationUserApi(null);
            var success = await api.GetSalesman();

            // A failed refresh only shows an error; the list is still filled from whatever the
            // repository already holds.
            if (!success)
            {
                await _messages.Show("Ocorreu um erro ao atualizar os dados. Verifique sua conexão e tente novamente", true, ETypeAlert.Error, 1, false, false);
            }
            ImageLoading.IsVisible = false;
            await UpdateList();
        }

        private async Task UpdateList()
        {
            var objs = _repository.GetAll("FirstName", false);

            // With no stored salesmen, the empty label shows and the list stays hidden.
            LabelSearchLWEmpty.IsVisible = !objs.Any();
            LW.IsVisible = objs.Any();
            LW.ItemsSource = objs;
            ImageNew.IsVisible = true;
        }

        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The tapped Frame's BindingContext is the Salesman bound to that row.
            var itemSelected = (sender as Frame).BindingContext;

            var objSelected = itemSelected as Salesman;
            var popup = new PopUpSalesman(objSelected);
            // Each popup is a new instance, so this handler is attached once per popup, and its
            // callback reloads the list.
            popup.CallBackSalesman += CallBackSalesman;

            await PopupNavigation.Instance.PushAsync(popup);
        }

        private void CallBackSalesman(object sender, EventArgs e)
        {
            Load();
        }

        async void TapGestureRecognizerNewSalesman_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // New marks a salesman that has not been saved yet, created active with the Salesman
            // profile.
            var entity = new Salesman
            {
                New = true,
                IsActive = true,
                Profile = EProfile.Salesman
            }; 
            var popup = new PopUpSalesman(entity);
            popup.CallBackSalesman += CallBackSalesman;

            await PopupNavigation.Instance.PushAsync(popup);
        }
    }
}
