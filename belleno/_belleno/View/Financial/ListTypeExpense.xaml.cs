/*
 * Shows a list of expense types fetched from an API and opens a detail popup to view or create
 * one. Construction calls Load, which hides the list behind a loading image, fetches the items and
 * then shows either the list or an empty-state label. Both the row tap and the new button push the
 * same popup and subscribe to its callback, which runs Load again so the list refreshes.
 */
using _belleno.Common;
using _belleno.Model.Financial;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListTypeExpense : ViewBase
    {
        protected TypeExpense _entity;

        public ListTypeExpense()
        {
            InitializeComponent();
            Load();
        }

        /// <summary>
        /// Resets to the loading state before each fetch, so a reload after a popup callback starts
        /// from the same view.
        /// </summary>
        private async void Load()
        {
            LW.IsVisible = false;
            ImageNew.IsVisible = false;

            ImageLoading.IsVisible = true;

            await LoadOnline();
        }

        private async System.Threading.Tasks.Task LoadOnline()
        {
            // Waits one second before calling the API, so the loading image stays up for at least
            // that long.
            await System.Threading.Tasks.Task.Delay(1000);

            var serviceAPI = new Service.ServiceTypeExpenseApi();

            IEnumerable<TypeExpense> ob;
            ob = await serviceAPI.GetTypeExpense();

            // Only one of the empty label and the list is shown, depending on whether the fetch
            // returned any items.
            LabelSearchLWEmpty.IsVisible = !ob.Any();

            LW.IsVisible = ob.Any();

            LW.ItemsSource = ob.ToList();

            ImageLoading.IsVisible = false;
            ImageNew.IsVisible = true;
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as TypeExpense;
            (sender as ListView).SelectedItem = null;

            var popup = new PopUpDetailTypeExpense(item, false);
            popup.CallbackEventHandlerTypeExpense += CallbackEventHandlerTypeExpense;
            await PopupNavigation.Instance.PushAsync(popup);
        }

        void CallbackEventHandlerTypeExpense(object sender, TypeExpense e)
        {
            Load();
        }

        private async void TapGestureRecognizerNewTypeExpense_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // New = true marks a blank entity, so the popup used for editing handles creation too.
            var item = new TypeExpense() { New = true };
            var popup = new PopUpDetailTypeExpense(item, false);
            popup.CallbackEventHandlerTypeExpense += CallbackEventHandlerTypeExpense;
            await PopupNavigation.Instance.PushAsync(popup);
        }

    }
}
