/*
 * Shows a popup listing years around the current year and reports the year the user taps. The
 * constructor stores the span and the flag, then Load fills the list. Tapping an item closes the
 * popup before raising CallbackEventHandlerSelectedYear, while the cancel tap only animates and
 * closes.
 */
using System;
using System.Collections.Generic;
using _belleno.Model.Global;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpSelectYear : _belleno.Common.ViewBasePopUp
	{
        public EventHandler<Year> CallbackEventHandlerSelectedYear;

        int _year;
        bool _minCurrentYear;

        public PopUpSelectYear(int year, bool minCurrentYear = false)
		{
			InitializeComponent ();
            _year = year;
            _minCurrentYear = minCurrentYear;

            Load();
        }

        public void Load()
        {
            List<Year> lsYear = new List<Year>();
            // The range is inclusive at both ends: with _year 2 in 2024 it runs 2022 to 2026, or
            // 2024 to 2026 when _minCurrentYear is set.
            int min = _minCurrentYear ? DateTime.Now.Year : DateTime.Now.Year - _year;

            for (int i = min; i <= DateTime.Now.Year+_year; i++)
            {
                lsYear.Add(new Year()
                {
                    Value = i,
                });
            }

            LW.ItemsSource = lsYear;
        }

        async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Year selectedItem = e.Item as Year;
            (sender as ListView).SelectedItem = null;

            // The popup is popped before the callback, so subscribers run after it has left the
            // popup stack.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);

            CallbackEventHandlerSelectedYear?.Invoke(this, selectedItem);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            // The close waits for the tap animation to finish.
            await _animation.AnimateAsync(sender);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
