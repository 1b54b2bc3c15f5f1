/*
 * Lists weekdays with the given day marked current; tapping one closes the popup, then passes that
 * day to the callback, while cancel just animates and closes.
 */
using _belleno.Common;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectDayWeek : ViewBasePopUp
    {

        public EventHandler<DayModel> CallbackEventHandlerSelectedDay = null;

        public PopUpSelectDayWeek(int day)
        {
            InitializeComponent();

            var list = new Day().DayModel;
            // Every entry is reset first so only the one whose Number equals day is marked
            // current.
            foreach (var d in list)
            {
                d.IsCurrent = false;
            }
            var currentDay = list.FirstOrDefault(ew => ew.Number == day);
            currentDay.IsCurrent = true;
            LW.ItemsSource = list;

        }

        async void LW_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // The item is captured before SelectedItem is cleared, which drops the row highlight.
            var item = e.Item as DayModel;
            (sender as ListView).SelectedItem = null;

            // Popping first means the subscriber runs after the popup has closed.
            await PopupNavigation.Instance.PopAsync();

            CallbackEventHandlerSelectedDay?.Invoke(this, item);
        }

        protected async void TapGestureRecognizerCancel_Tapped(System.Object sender, System.EventArgs e)
        {
            await this._animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
