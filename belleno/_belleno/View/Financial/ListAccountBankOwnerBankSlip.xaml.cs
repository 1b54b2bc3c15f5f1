/*
 * Shows a list of bank slip owner bank accounts fetched from a service, and opens a popup to edit
 * a tapped entry or to create a new one. The constructor starts loading without awaiting it. Both
 * popup paths subscribe the same callback, which reloads the list when the popup raises it. Only
 * admins see the new-entry image.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;
using _belleno.Model.Financial;
using Rg.Plugins.Popup.Services;
using _belleno.Service;
using System;
using System.Threading.Tasks;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListAccountBankOwnerBankSlip : ViewBase
    {
        public ListAccountBankOwnerBankSlip()
        {
            InitializeComponent();

            LoadOnline();

            ImageNew.IsVisible = Session.Dashboard.IsAdmin;
        }

        private async Task LoadOnline()
        {
            ImageLoading.IsVisible = true;
            LW.IsVisible = false;

            // Waits one second with the loading image shown and the list hidden before calling the
            // service.
            await Task.Delay(1000);

            var json = new ServiceAccountBankOwnerBankSlipkApi();

            var lstType = await json.Get();

            // An empty result shows the empty-search label and hides the list; any rows do the
            // reverse.
            LabelSearchLWEmpty.IsVisible = !lstType.Any();
            LW.IsVisible = lstType.Any();

            LW.ItemsSource = lstType.ToList();

            ImageLoading.IsVisible = false;
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var selected = e.Item as AccountBankOwnerBankSlip;

            ((ListView)sender).SelectedItem = null;

            var parent = new PopUpDetailAccountBankOwnerBankSlip(selected);
            parent.CallbackEventHandlerAccountBankOwnerBankSlip += CallbackEventHandlerAccountBankOwnerBankSlip;

            await PopupNavigation.Instance.PushAsync(parent);
        }

        private async void CallbackEventHandlerAccountBankOwnerBankSlip(object sender, AccountBankOwnerBankSlip e)
        {
            // Reloads the whole list from the service rather than patching the changed item.
            await LoadOnline();
        }

        private async void TapGestureRecognizerNew_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Seeds the popup with a fresh record marked New and Active, so the same popup serves
            // creation and editing.
            var parent = new PopUpDetailAccountBankOwnerBankSlip(new AccountBankOwnerBankSlip() { New = true, Active = true });
            parent.CallbackEventHandlerAccountBankOwnerBankSlip += CallbackEventHandlerAccountBankOwnerBankSlip;

            await PopupNavigation.Instance.PushAsync(parent);
        }
    }
}
