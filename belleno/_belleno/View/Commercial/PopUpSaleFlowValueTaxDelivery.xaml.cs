/*
 * Lets the user set the delivery tax of the session's current sale, with that sale object as
 * binding context. Confirm recalculates the sale and closes the popup. Cancel and delete both zero
 * the delivery tax and its entry value, recalculate, then close. Each handler first plays a tap
 * animation on the tapped control.
 */
namespace _belleno.View.Commercial {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PopUpSaleFlowValueTaxDelivery : global::_belleno.Common.ViewBasePopUp {
        
        public PopUpSaleFlowValueTaxDelivery() {
            this.InitializeComponent();
            base.BindingContext = _belleno.Common.Session.SaleCurrent;
            // The delete icon shows only when a delivery tax above zero is already set.
            this.ImageDelete.IsVisible = _belleno.Common.Session.SaleCurrent.ValueTaxDelivery > 0;
            // Each time the popup appears, focus the input and put the cursor after any existing
            // text.
            this.Appearing += (sender, e) => { this.EntryInputValue.Focus(); this.EntryInputValue.CursorPosition = this.EntryInputValue.Text.Length;  };
            
            this.StacklayoutPopUp.WidthRequest = _belleno.Common.Session.DataDeviceAndApp.screenWidth - 55;
        }
        
        protected async void TapGestureRecognizerCancel_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Cancel clears the tax rather than restoring an earlier value.
            _belleno.Common.Session.SaleCurrent.ValueTaxDelivery = 0;
            _belleno.Common.Session.SaleCurrent.ValueTaxDeliveryEntry = 0;

            _belleno.Common.Session.SaleCurrent.SetCalculate();



            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

            return;
        }


        protected async void TapGestureRecognizerConfirm_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Confirm writes no values itself; it only recalculates the sale with its current
            // delivery tax.
            _belleno.Common.Session.SaleCurrent.SetCalculate();

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

            return;
        }

        async void TapGestureRecognizerDelete_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            _belleno.Common.Session.SaleCurrent.ValueTaxDelivery = 0;
            _belleno.Common.Session.SaleCurrent.ValueTaxDeliveryEntry = 0;

            _belleno.Common.Session.SaleCurrent.SetCalculate();

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

            return;
        }
    }
}
