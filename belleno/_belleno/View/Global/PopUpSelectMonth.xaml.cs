/*
 * Shows a list of months in a popup. Tapping one closes the popup and then passes the chosen
 * MonthModel to CallbackEventHandlerSelectedMonth; cancelling animates and closes without calling
 * it.
 */
using System;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectMonth
    {
        /// <summary>
        /// Must be set before a month is tapped, because it is invoked directly.
        /// </summary>
        public EventHandler<MonthModel> CallbackEventHandlerSelectedMonth;
        public PopUpSelectMonth()
        {
            InitializeComponent();
            LW.ItemsSource = new Month().MonthModel;
            
        }
        
        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var detail = e.Item as MonthModel;
            (sender as ListView).SelectedItem = null;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            // Runs only after the popup has been popped, and passes null if the tapped item is not
            // a MonthModel.
            CallbackEventHandlerSelectedMonth.Invoke(this, detail);
        }
        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // The tapped element's animation finishes before the popup closes.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
