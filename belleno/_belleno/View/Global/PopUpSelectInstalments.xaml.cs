/*
 * Shows a popup list of installment counts from 0 to 37, marks the count passed to the constructor
 * as current, and reports the tapped choice. The constructor fills the list through Load. A tap
 * closes the popup and then raises the event with the chosen item. Cancel animates the tapped
 * control and closes without raising it.
 */
using _belleno.Common;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectinstallments : ViewBasePopUp
    {

        public EventHandler<InstallmentsView> CallbackEventHandlerPopUpSelectinstallments;
        int _installments;
        public PopUpSelectinstallments(int installments = 1)
        {
            InitializeComponent();
            _installments = installments;
            Load();
        }
        public void Load()
        {
            var _lstobj = new List<InstallmentsView>();
            // The bound `i <= 37` gives 38 entries. For example, a value of 3 flags only the
            // fourth entry, and a value outside 0 to 37 flags none.
            for (int i = 0; i <= 37; i++)
            {
                _lstobj.Add(new InstallmentsView { Installments = i, IsCurrent = (i == _installments) });
            }
            LW.ItemsSource = _lstobj;
        }
        async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as InstallmentsView;
            (sender as ListView).SelectedItem = null;

            // The popup is popped before the event is raised, so handlers run after it has closed.
            await PopupNavigation.Instance.PopAsync();
            CallbackEventHandlerPopUpSelectinstallments?.Invoke(this, item);
        }
        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
