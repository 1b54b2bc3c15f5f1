/*
 * Loads the stock balance report from the API and shows it in a list with a footer of totals, or
 * an empty-state label when nothing comes back. The constructor stores the endpoint in the shared
 * Session before the first load, because LoadReport reads it from there. Pull-to-refresh and the
 * sort tap both call LoadReport again; the tap first flips the order field.
 */
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportStock : ViewBase
    {
        /// <summary>
        /// Replaced with the API result on each load.
        /// </summary>
        public List<Product> _r = new List<Product>();
        private ServiceApi _serviceApi = new ServiceApi();
        /// <summary>
        /// Sent as the "order" query parameter; switches between DESC and ASC.
        /// </summary>
        private string order = "DESC";

        public ReportStock()
        {
            InitializeComponent();

            // The footer stays hidden until a load returns rows.
            StackLayoutFooter.BindingContext = new
            {
                IsVisible = default(bool)
            };
            Session.EndPointCurrent = EndPoint.StockBalance;
            LoadReport();

            // LoadReport is async void and is not awaited, so IsRefreshing is cleared as soon as
            // the load starts.
            LW.RefreshCommand = new Command(() =>
            {
                LoadReport();
                LW.IsRefreshing = false;

            });
        }

        private async void LoadReport()
        {
            await StarLoading();
            // The sort order is sent as a query parameter; the tap handler switches it
            // between DESC and ASC and reloads.
            _r = await _serviceApi.GetWSGeneric<Product>(Session.EndPointCurrent + "?order=" + order, false);
            if (_r.Any())
            {

                LW.IsVisible = true;
                LabelSearchLWEmpty.IsVisible = false;
                // Totals cover every returned product, including inactive ones the list filters
                // out; e.g. PurchasePrice 2 with QuantityStock 3 adds 6 to TotalPrice.
                StackLayoutFooter.BindingContext = new
                {
                    QuantityProduct = _r.Sum(ew => ew.IsFractioned ? ew.QuantityStock : ew.QuantityStock.ToInt()),
                    TotalPrice = _r.Sum(ew => ew.PurchasePrice * ew.QuantityStock).FormatBRLSign(),
                    FinalPrice = _r.Sum(ew => ew.Price * ew.QuantityStock).FormatBRLSign(),
                    IsVisible = true,
                };
                LW.ItemsSource = _r.Where(ew => ew.Active == true);

            }
            else
            {
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                StackLayoutFooter.BindingContext = new
                {
                    QuantityProduct = 0,
                    TotalPrice = 0,
                    FinalPrice = 0,
                    IsVisible = false
                };
            }

            await EndLoading(true);
        }

        private async void TapGestureRecognizerOrderStock_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            order = order == "DESC" ? "ASC" : "DESC";
            LoadReport();
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var product = e.Item as Product;
            (sender as ListView).SelectedItem = null;
        }
    }
}
