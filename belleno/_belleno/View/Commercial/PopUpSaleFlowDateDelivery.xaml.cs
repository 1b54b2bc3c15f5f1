namespace _belleno.View.Commercial {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PopUpSaleFlowDateDelivery : global::_belleno.Common.ViewBasePopUp {
        
        public PopUpSaleFlowDateDelivery() {
            this.InitializeComponent();
            DatePickerDelivery.Date = _belleno.Common.Session.SaleCurrent.DateDelivery.Date;
            StacklayoutPopUp.WidthRequest = global::_belleno.Common.Session.DataDeviceAndApp.screenWidth - 55;
        }
        
        protected async void TapGestureRecognizerCancel_Tapped(object sender, System.EventArgs e) {
            await _animation.AnimateAsync(sender);
           await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
        
        protected async void TapGestureRecognizerConfirm_Tapped(object sender, System.EventArgs e) {
            await _animation.AnimateAsync(sender);
                        _belleno.Common.Session.SaleCurrent.DateDelivery = DatePickerDelivery.Date;
           await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
