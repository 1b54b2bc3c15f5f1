/*
 * Shows a detail popup for one profit-margin entry beside a list of entries; row taps are cleared,
 * and the cancel tap animates its sender before closing the popup.
 */
using System;

using _belleno.Common;
using _belleno.Model.Commercial.Resume;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace _belleno.View.Commercial.Report
{
    public partial class PopUpProfitMarginDetail : ViewBasePopUp
    {
        public PopUpProfitMarginDetail(List<TopProfitMargin> products, TopProfitMargin p)
        {
            InitializeComponent();

            // The single entry drives the popup's own bindings, while the list only fills LW.
            BindingContext = p;
            LW.ItemsSource = products;
        }


        private void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null; //Deseleccionar 
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Awaiting the animation first lets it finish before the popup is removed.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
