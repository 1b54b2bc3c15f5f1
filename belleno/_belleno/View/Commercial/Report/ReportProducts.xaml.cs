namespace _belleno.View.Commercial.Report {
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    using _belleno.Common;
    using _belleno.Model.Commercial.Resume;
    using _belleno.Service;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ReportProducts : _belleno.Common.ViewBase {
        
        public System.Collections.Generic.List<TopProduct> _r = new System.Collections.Generic.List<TopProduct>();
        
        private ServiceApi _serviceApi = new ServiceApi();
        
        public ReportProducts() {
            this.InitializeComponent();
            // The footer stays hidden until the first load finishes. The anonymous object only has
            // to expose IsVisible for the footer's binding.
            this.StackLayoutFooter.BindingContext = new { IsVisible = false };
            // These are set before LoadReport, which reads EndPointCurrent for its request.
            _belleno.Common.Session.EndPointCurrent = _belleno.Common.EndPoint.ProductReport;
            _belleno.Common.Session.EndPointCurrentDownloadXlsx = _belleno.Common.EndPoint.ProductReportDownload;
            _belleno.Common.Session.EndPointCurrentParamaters = "";
            // Not awaited, so the constructor returns before any data arrives.
            LoadReport();
            LW.RefreshCommand = new Command(() =>
            {
                LoadReport();
                // This runs as soon as LoadReport starts, not when it ends, so the refresh
                // indicator stops before the reload completes.
                LW.IsRefreshing = false;
            });
        }
        
        private async void LoadReport() {
            await StarLoading();
            var temp = await _serviceApi.GetWSGeneric<TopProduct>(Session.EndPointCurrent ?? "", false);
            _r = temp;
            if (_r.Any()) {
                // Row numbers are 1-based in the order returned: three products get 1, 2 and 3.
                var Index = 1;
                _r.ForEach((ew) => {
                    ew.RowNumber = Index++;
                });
                this.LW.IsVisible = true;
                this.LabelSearchLWEmpty.IsVisible = false;
                this.StackLayoutFooter.BindingContext = new { QuantityItens = _r.Count(), IsVisible = true };
                // On an empty result ItemsSource keeps its previous value; only the list is
                // hidden.
                this.LW.ItemsSource = _r;
            }
            else {
                this.LW.IsVisible = false;
                this.LabelSearchLWEmpty.IsVisible = true;
                this.StackLayoutFooter.BindingContext = new { QuantityItens = 0, IsVisible = false };
            }
            await EndLoading(true);
        }
        
        private async void TapGestureRecognizerSendMail_Tapped(object sender, System.EventArgs e) {
            await _animation.AnimateAsync(sender);
        }
        
        private async void TapGestureRecognizerPrint_Tapped(object sender, System.EventArgs e) {
            await _animation.AnimateAsync(sender);
        }
        
        private async void LW_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e) {
            var product = e.Item as TopProduct;
            (sender as ListView).SelectedItem = null;
            // Salesmen get no detail popup. The selection is still cleared first, so the row does
            // not stay highlighted.
            if (Session.ApplicationUser.IsSalesman) {
                return;
            }
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopUpProductDetail(product), true);
        }
    }
}
