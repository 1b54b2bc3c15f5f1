/*
 * Shows a popup listing banks from the bank API and passes the tapped bank to a subscriber. The
 * constructor starts loading without waiting for it, so the list fills after a half-second delay
 * and the fetch. Tapping a bank raises CallbackEventHandlerBankSelected and closes the popup,
 * while cancel animates the tapped control and closes it with no callback.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using _belleno.Model.Financial;
using _belleno.Service;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectBank : ViewBasePopUp
    {
        /// <summary>
        /// Receives the tapped item, which is null when that item is not a Bank.
        /// </summary>
        public EventHandler<Bank> CallbackEventHandlerBankSelected;
        public Guid? _bankId;
        
        public PopUpSelectBank(Guid? bankId)
        {
            InitializeComponent();
            _bankId = bankId;
            // Not awaited, so the constructor returns and the popup can show while banks load.
            LoadOnline();

            // Sizes the popup 25 units smaller than the screen in each direction.
            StacklayoutPopUp.HeightRequest = Session.DataDeviceAndApp.screenHeight - 25;
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 25;
        }
        
        private async Task LoadOnline()
        {
            await Task.Delay(500);
            
            var serviceBank = new ServiceBankApi();
            var bank = await serviceBank.GetBank();

            // An empty result hides the list, and the loading image is hidden in either case.
            LW.IsVisible = bank.Any();
            LW.ItemsSource = bank.ToList();

            ImageLoading.IsVisible = false;
        }
        
        
        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as Bank;
            ((ListView) sender).SelectedItem = null;
            CallbackEventHandlerBankSelected?.Invoke(this, item);
            
            await PopupNavigation.Instance.PopAsync();
        }

        private async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
