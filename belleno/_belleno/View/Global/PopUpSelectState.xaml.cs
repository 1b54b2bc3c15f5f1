/*
 * Shows a popup listing states, and hands the state the user taps to subscribers of
 * CallbackEventState before closing itself. Cancelling closes it without raising the event.
 */
using _belleno.Common;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectState : ViewBasePopUp
    {
        public event EventHandler<StateModel> CallbackEventState;
        public PopUpSelectState(bool guest = false)
        {
            InitializeComponent();
            var list = new StateView().StateModel;

            // Guests skip the session company lookup, so no row is marked current.
            if (!guest)
            {
                // Only the company's own state is highlighted; the bold font comes from the
                // IsCurrent trigger in the template. A company with no state yet highlights none.
                var current = list.FirstOrDefault(ew => ew.Code == _belleno.Common.Session.Company.StateCode);
                if (current != null)
                    current.IsCurrent = true;
            }

            LW.ItemsSource = list;
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (e.Item as StateModel);
            (sender as ListView).SelectedItem = null;

            // Subscribers run before the popup closes. The item is null if the tapped object is
            // not a StateModel.
            CallbackEventState?.Invoke(this, item);
            await PopupNavigation.Instance.PopAsync(animate: true);
        }

        protected async void TapGestureRecognizerCancel_Tapped(System.Object sender, System.EventArgs e)
        {
            // The tap animation finishes before the popup is removed.
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
