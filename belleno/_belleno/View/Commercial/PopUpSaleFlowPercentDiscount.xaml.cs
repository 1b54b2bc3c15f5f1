/*
 * Edits the current sale's discount in a popup, letting the user pick a percent or a real (amount)
 * discount with two radio buttons and recalculating the sale as the value is typed. The
 * constructor snapshots the entry and both mode flags into a closure. Cancel replays that
 * snapshot, confirm writes the radio choice before recalculating, and the empty action zeroes the
 * entry. Each tap handler awaits the tap animation before changing the sale and closing the popup.
 */
using _belleno.Common;
using Rg.Plugins.Popup.Services;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSaleFlowPercentDiscount : ViewBasePopUp
    {
        #region Init
        /// <summary>
        /// Holds the sale object captured at construction, so cancelling restores that same sale
        /// even if Session.SaleCurrent is replaced later.
        /// </summary>
        private readonly Action _restoreOriginalDiscount;

        public PopUpSaleFlowPercentDiscount()
        {
            // Keeps the values from when the popup opened so cancelling can put them back.
            var sale = _belleno.Common.Session.SaleCurrent;
            var originalEntry = sale.PercentDiscountEntry;
            var originalIsPercent = sale.IsPercentDiscount;
            var originalIsReal = sale.IsRealDiscount;
            _restoreOriginalDiscount = () =>
            {
                sale.PercentDiscountEntry = originalEntry;
                sale.IsPercentDiscount = originalIsPercent;
                sale.IsRealDiscount = originalIsReal;
                sale.SetCalculate();
            };
            InitializeComponent();
            BindingContext = _belleno.Common.Session.SaleCurrent;

            // The delete icon shows only when a discount already applies: a PercentDiscount of 0
            // hides it.
            ImageDelete.IsVisible = _belleno.Common.Session.SaleCurrent.PercentDiscount > 0;

            RadioButtonPercentDiscount.IsChecked = _belleno.Common.Session.SaleCurrent.IsPercentDiscount;
            // Real mode is derived from percent mode rather than read from IsRealDiscount, so
            // exactly one button starts checked.
            RadioButtonRealDiscount.IsChecked = !RadioButtonPercentDiscount.IsChecked;
            this.Appearing += (sender, e) =>{
                EntryDiscountValue.Focus();
                EntryDiscountValue.CursorPosition = EntryDiscountValue.Text.Length;
            };
            // Sizes the popup from the screen width, so a width of 400 gives 345.
            this.StacklayoutPopUp.WidthRequest = _belleno.Common.Session.DataDeviceAndApp.screenWidth - 55;
        }
        #endregion

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await this._animation.AnimateAsync(sender);  
            // Runs before the pop, so the sale is already recalculated with its original values
            // when the popup closes.
            _restoreOriginalDiscount();
            await PopupNavigation.Instance.PopAsync(true);
        }

        protected async void TapGestureRecognizerConfirm_Tapped(object sender, EventArgs e)
        {
            await this._animation.AnimateAsync(sender);
            // Both flags are written before SetCalculate so the calculation uses the mode that was
            // chosen.
            _belleno.Common.Session.SaleCurrent.IsPercentDiscount = RadioButtonPercentDiscount.IsChecked;
            _belleno.Common.Session.SaleCurrent.IsRealDiscount = RadioButtonRealDiscount.IsChecked;
            _belleno.Common.Session.SaleCurrent.SetCalculate();
            await PopupNavigation.Instance.PopAsync(true);
        }

        protected async void TapGestureRecognizerConfirmEmpty_Tapped(object sender, EventArgs e)
        {
            await this._animation.AnimateAsync(sender);
            // Only the amount is cleared, and the mode flags keep their current values.
            _belleno.Common.Session.SaleCurrent.PercentDiscountEntry = 0;
            _belleno.Common.Session.SaleCurrent.SetCalculate();
            await PopupNavigation.Instance.PopAsync(true);
        }

        void TapGestureRecognizerPercentage_Tapped(object sender, System.EventArgs e)
        {
            this.RadioButtonPercentDiscount.IsChecked = true;
        }

        void TapGestureRecognizerRealDiscount_Tapped(object sender, System.EventArgs e)
        {
            this.RadioButtonRealDiscount.IsChecked = true;
        }

        void EntryDiscountValue_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            _belleno.Common.Session.SaleCurrent.IsPercentDiscount = RadioButtonPercentDiscount.IsChecked;
            _belleno.Common.Session.SaleCurrent.IsRealDiscount = RadioButtonRealDiscount.IsChecked;
            // Recalculates on every keystroke so totals update live, pushing the current mode
            // first.
            _belleno.Common.Session.SaleCurrent.SetCalculate();
        }


    }
}
