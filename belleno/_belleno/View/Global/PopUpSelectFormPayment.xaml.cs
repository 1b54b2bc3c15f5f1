/*
 * Shows a popup listing payment forms read from the repository, optionally followed by one extra
 * "all forms" entry. Tapping an entry clears the list selection, closes the popup and then passes
 * the entry to the subscribed callback. Cancel only animates and closes.
 */
using _belleno.Common;
using _belleno.Model.Financial;
using _belleno.Repository;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectFormPayment : ViewBasePopUp
    {
        public EventHandler<FormPayment> CallbackEventHandlerSelectedFormaPayment;

        public PopUpSelectFormPayment(bool includeAll = true)
        {
            InitializeComponent();
            Repository<FormPayment> repository = new Repository<FormPayment>();
            List<FormPayment> data = repository.GetAll(nameof(FormPayment.Name), false).ToList();
            if (includeAll) {
                // The extra entry has IsFormPayment false, unlike the loaded items, and is
                // appended after them.
                data.Add(new FormPayment{
                    Name = "Todas as formas",
                    IsFormPayment = false
                });
            }
            LW.ItemsSource = data;
        }

        async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as FormPayment;
            (sender as ListView).SelectedItem = null;
            await PopupNavigation.Instance.PopAsync(true);
            // Runs after the popup has closed; the item is null if the tapped object was not a
            // FormPayment.
            CallbackEventHandlerSelectedFormaPayment?.Invoke(this, item);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e) 
        {
            // Cancel never raises the selection callback.
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync(true);
        }

    }
}
