/*
 * Shows a popup listing expense types fetched from a service after a two-second delay, hiding the
 * loading image once they arrive. Tapping a type raises the selection event with it and closes the
 * popup, while cancel only closes it. Admins also see an option that opens a detail popup for a
 * new type, whose result is forwarded through the same selection event.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using _belleno.Model.Financial;
using _belleno.Service;
using _belleno.View.Financial;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectTypeExpense : ViewBasePopUp
    {
        public EventHandler<TypeExpense> CallbackEventHandlerTypeExpenseSelected;

        public PopUpSelectTypeExpense()
        {
            InitializeComponent();

            // Not awaited, so sizing and the admin check run while the load continues.
            LoadOnline();

            // Keeps a 25-unit margin inside the stored screen size.
            StacklayoutPopUp.HeightRequest = Session.DataDeviceAndApp.screenHeight - 25;
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 25;

            FrameNew.IsVisible = Session.ApplicationUser.IsAdmin;
        }

        async Task LoadOnline()
        {           
            await Task.Delay(2000);

            var Service = new ServiceTypeExpenseApi();

            var data = await Service.GetTypeExpense();

            // An empty result keeps the list hidden, yet the loading image is still removed.
            LW.IsVisible = data.Any();

            LW.ItemsSource = data.ToList();

            ImageLoading.IsVisible = false;
        }

        async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as TypeExpense;

            ((ListView)sender).SelectedItem = null;

            // Listeners get null if the tapped item is not a TypeExpense.
            CallbackEventHandlerTypeExpenseSelected?.Invoke( this, item );

            await PopupNavigation.Instance.PopAsync(true);
        }

        async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await PopupNavigation.Instance.PopAsync(true);
        }

        async void TapGestureRecognizerNewTypeExpense_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var item = new TypeExpense { New = true };

            var callback = new PopUpDetailTypeExpense( item, true );

            callback.CallbackEventHandlerTypeExpense += CallbackEventHandlerTypeExpense;

            await PopupNavigation.Instance.PushAsync( callback, true );
        }

        void CallbackEventHandlerTypeExpense(object sender, TypeExpense e)
        {
            // Re-raised with this popup as sender, and this popup stays open.
            this.CallbackEventHandlerTypeExpenseSelected?.Invoke( this, e );
        }

    }
}
