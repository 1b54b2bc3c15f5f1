/*
 * Stock report page that creates and binds its view model in the constructor, hides the navigation
 * bar, and has the view model load its layout each time the page appears.
 */
using _belleno.Common;
using _belleno.Models.Responses;
using _belleno.ViewModel.Base;
using _belleno.ViewModel.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportStock : ViewBase{
        ReportStockViewModel viewModel;


        public ReportStock(){
            InitializeComponent();
            viewModel = new ReportStockViewModel(true);
            this.BindingContext = viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
            // Set before the first OnAppearing, so the page starts out busy.
            viewModel.IsBusy = true;

        }
        protected override void OnAppearing(){
            base.OnAppearing();
            // Runs on every appearance, so coming back to this page loads the layout again.
            viewModel.LoadLayout();
        }

       
       
    }
}
