/*
 * Shows a Xamarin.Forms report of the top 30 products for one calendar month, as best or worst
 * sellers depending on the constructor flag. The constructor starts on the current month,
 * publishes the query to Session and loads at once. The month and year popups each replace one
 * half of the shared _month/_year pair, rebuild the period from both, republish Session parameters
 * and reload. LoadReport fetches the list, ranks the rows and fills the list and footer, or shows
 * the empty label instead.
 */
using _belleno.Common;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Global;
using _belleno.Service;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportTopProducts : ViewBase
    {
        /// <summary>
        /// Fixed at construction; picks both the heading text and the ranking direction.
        /// </summary>
        bool _bestSales;
        DateTime _dateSelectedStart, _dateSelectedEnd;
        /// <summary>
        /// Holds the last fetched rows; LoadReport replaces it on every load.
        /// </summary>
        public List<TopProduct> _r = new List<TopProduct>();
        ServiceApi _serviceApi = new ServiceApi();
        MonthModel _month = new MonthModel();
        Year _year = new Year();

        public ReportTopProducts(bool bestSales)
        {
            InitializeComponent();

            _bestSales = bestSales;
            this.LabelTopProducts.Text = _bestSales ? "Top 30 produtos mais vendidos" : "Top 30 produtos menos vendidos";
            StackLayoutFooter.BindingContext = new
            {
                Actived = false
            };

            LW.RefreshCommand = new Command(() =>
            {
                LoadReport();
                LW.IsRefreshing = false;
            });

            // Session tells other code which endpoint and query the current report uses, for
            // example for the XLSX download.
            Session.EndPointCurrent = EndPoint.SaleTopProduct;
            Session.EndPointCurrentDownloadXlsx = EndPoint.SaleTopProduct;


            _month.Name = DateTime.Now.Month.GetNameMonth();
            _month.Number = DateTime.Now.Month;
            _year.Value = DateTime.Now.Year;

            LabelSelectMonth.Text = _month.Name.ToUpper();
            LabelSelectYear.Text = _year.Value.ToString();


            _dateSelectedStart = new DateTime(_year.Value, _month.Number, 1);
            // The end is the month's last day from DaysInMonth: for month 2 of a non-leap year it
            // is 28, so the range covers the whole month.
            _dateSelectedEnd = new DateTime(_year.Value, DateTime.Now.Month, DateTime.DaysInMonth(_year.Value, DateTime.Now.Month));

            SetParametersSession();

            // Loaded only once the period is set, so the first request already asks for the
            // current month.
            LoadReport();
        }

        /// <summary>
        /// Mirrors the query string LoadReport builds. It must run before every reload after a
        /// period change so the Session query matches the report on screen.
        /// </summary>
        private void SetParametersSession()
        {
            Session.EndPointCurrentParamaters =
              $"&top=30&bestSales={_bestSales}&dateStart={_dateSelectedStart:yyyy-MM-dd}" +
              $"&dateEnd={_dateSelectedEnd:yyyy-MM-dd}";


        }

        private async void LoadReport()
        {
            await StarLoading();

            _r = await _serviceApi
                .GetWSGeneric<TopProduct>($"{EndPoint.SaleTopProduct}?top=30&bestSales={_bestSales}&dateStart={_dateSelectedStart:yyyy-MM-dd}&dateEnd={_dateSelectedEnd:yyyy-MM-dd}");

            // On an API error or an empty month the list is hidden and the footer total is reset
            // to zero, so the previous month's results are not left on screen.
            if (!Session.StatusSync.ErrorApi && _r.Any())
            {
                int rowNumber = 1;

                // Best sellers are ranked 1, 2, 3… in the order returned.
                if (_bestSales)
                    _r.ForEach(ew => ew.RowNumber = rowNumber++);
                else
                {
                    // Worst sellers count down from 30. With only 5 rows returned, the ranks would
                    // be 30 down to 26.
                    rowNumber = 30;
                    _r.ForEach(ew => ew.RowNumber = rowNumber--);
                }

                LW.IsVisible = true;
                LabelSearchLWEmpty.IsVisible = false;

                // Footer total C1 sums QuantityItem over all rows, passing fractioned items
                // through ToInt first.
                StackLayoutFooter.BindingContext = new
                {
                    C1 = _r.Sum(ew => ew.IsFractioned == true ? ew.QuantityItem.ToInt() : ew.QuantityItem),
                    Actived = true
                };

                LW.ItemsSource = _r;
            }
            else
            {
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                StackLayoutFooter.BindingContext = new
                {
                    C1 = 0,
                    Actived = false
                };
            }

            await EndLoading();
        }

        /// <summary>
        /// Clearing the selection keeps a tapped row from staying highlighted.
        /// </summary>
        private void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        private async void TapGestureRecognizerSelectMonth_Tapped(object sender, EventArgs e)
        {
            var page = new PopUpSelectMonth();
            // A new popup is created per tap, so the handler is attached to that instance only.
            page.CallbackEventHandlerSelectedMonth += CallbackEventHandlerSelectedMonth;
            await PopupNavigation.Instance.PushAsync(page);
        }

        private void CallbackEventHandlerSelectedMonth(object sender, MonthModel e)
        {
            _month = e;
            LabelSelectMonth.Text = e.Name;
            // The label colour follows the dashboard theme, light text on dark and dark text on
            // light.
            LabelSelectMonth.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");

            // Combines the newly chosen month with the year already selected.
            _dateSelectedStart = new DateTime(_year.Value, _month.Number, 1);
            _dateSelectedEnd = new DateTime(_year.Value, _month.Number, DateTime.DaysInMonth(_year.Value, _month.Number));

            SetParametersSession();

            LoadReport();
        }

        private async void TapGestureRecognizerSelectYear_Tapped(object sender, EventArgs e)
        {
            var page = new PopUpSelectYear(5, false);
            page.CallbackEventHandlerSelectedYear += CallbackEventHandlerSelectedYear;
            await PopupNavigation.Instance.PushAsync(page);
        }

        private void CallbackEventHandlerSelectedYear(object sender, Year e)
        {
            _year = e;
            LabelSelectYear.Text = e.Value.ToString();
            LabelSelectYear.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");

            // Same rebuild as for a month change, now with the new year and the kept month.
            _dateSelectedStart = new DateTime(_year.Value, _month.Number, 1);
            _dateSelectedEnd = new DateTime(_year.Value, _month.Number, DateTime.DaysInMonth(_year.Value, _month.Number));

            SetParametersSession();

            LoadReport();
        }


    }
}
