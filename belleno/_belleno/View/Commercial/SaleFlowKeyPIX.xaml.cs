/*
 * Lists PIX keys from a repository and lets the user pick one for the current sale's payment. The
 * list is refilled whenever the page appears and whenever the detail popup raises its callback.
 * Admins can open that popup with a new, active key. Tapping a key writes its id and a display
 * label into session sale data, then opens the sale summary modally.
 */
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using _belleno.Common;
using _belleno.Repository;
using _belleno.View.Financial;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleFlowKeyPIX : ViewBase
    {

        Repository<KeyPIX> _repository = new Repository<KeyPIX>();
        public SaleFlowKeyPIX()
        {
            InitializeComponent();
            // The new-key image is shown only to admin users.
            ImageNew.IsVisible = _belleno.Common.Session.ApplicationUser.IsAdmin;
            KeyboardDevice.ShowKeyboard();
        }

        private async void LoadListView()
        {
            // Each call replaces the whole item source with a fresh repository read.
            LW.ItemsSource = _repository.GetAll("Key", false);
        }

        protected override void OnAppearing()
        {
            LoadListView();
            base.OnAppearing();
        }

        async void TapGestureRecognizerNewKeyPIX_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            KeyPIX model = new KeyPIX() 
            { 
                New = true,
                Active = true,
            };

            var _popUpDetailKeyPIX = new PopUpDetailKeyPIX(model);
            // The popup's callback reloads the list after a key is saved there.
            _popUpDetailKeyPIX.CallbackEventHandlerKeyPIX += CallbackEventHandlerKeyPIX;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(_popUpDetailKeyPIX);
        }

        private void CallbackEventHandlerKeyPIX(object sender, EventArgs e)
        {
            LoadListView();
        }

        async void LW_ItemTapped(object sender, EventArgs e)
        {
            // The tap comes from a Frame whose binding context is the tapped KeyPIX.
            var listView = sender as Frame;
            var view = listView.BindingContext;
            KeyPIX _currentKeyPIX = view as KeyPIX;

            // The sale must already hold at least one payment entry, because only the first one
            // gets the key id.
            var _currentSaleFormPayment = Session.SaleCurrent.SaleFormPayment.FirstOrDefault();
            _currentSaleFormPayment.KeyPIXId = _currentKeyPIX.KeyPIXId;
            // The label is the key followed by its type detail in parentheses.
            Session.SaleCurrent.FormPayment.KeyPIXName = _currentKeyPIX.Key + " (" + _currentKeyPIX.TypeKeyPIXDetail + ")";

            await Navigation.PushModalAsync(new SaleFlowResume(false, false, false));
        }
    }
}
