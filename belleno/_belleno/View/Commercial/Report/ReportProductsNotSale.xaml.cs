/*
 * Fetches TopProduct rows from the service for a one-month date range and shows them in a list
 * with an empty-state label and a footer count. The constructor sets the range to the current
 * month and year, stores it in the session and loads once. Picking a month or year through a popup
 * recomputes the first-to-last-day range from the shared month and year fields, updates the
 * session parameters and reloads. Each load numbers the rows from 1 and switches between list and
 * empty label.
 */
using _belleno.Common;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Global;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportProductsNotSale : ViewBase
    {
        public ReportProductsNotSale()
        {
            InitializeComponent();

            // The footer stays hidden until a load supplies a count.
            StackLayoutFooter.BindingContext = new { showFooter = false };
            Session.EndPointCurrent = EndPoint.SaleTopProductNotSale;

            // LoadReport is async void and returns at its first await, so the refresh indicator is
            // cleared before the data arrives.
            LW.RefreshCommand = new Command(() =>
            {
                LoadReport();
                LW.IsRefreshing = false;
            });

            _month.Name = DateTime.Now.Month.GetNameMonth();
            _month.Number = DateTime.Now.Month;

            _year.Value = DateTime.Now.Year;

            LabelSelectMonth.Text = _month.Name.ToUpper();
            LabelSelectYear.Text = _year.Value.ToString();

            _dateSelectedStart = new DateTime(_year.Value, _month.Number, 1);
            // The month here equals _month.Number, so if now is February 2024 the range is
            // 2024-02-01 to 2024-02-29.
            _dateSelectedEnd = new DateTime(_year.Value, DateTime.Now.Month, DateTime.DaysInMonth(_year.Value, DateTime.Now.Month));

            SetParametersSession();

            // Loaded only once the period is set, so the first request already asks for the
            // current month.
            LoadReport();
        }

        public List<TopProduct> _r = new List<TopProduct>();

        ServiceApi _serviceApi = new ServiceApi();

        MonthModel _month = new MonthModel();
        Year _year = new Year();
        DateTime _dateSelectedStart;
        DateTime _dateSelectedEnd;

        /// <summary>
        /// Stores the range in the session as a query fragment that starts with '&amp;', such as
        /// "&amp;dateStart=2024-02-01&amp;dateEnd=2024-02-29".
        /// </summary>
        void SetParametersSession()
        {
            Session.EndPointCurrentParamaters = string.Format("&dateStart={0:yyyy-MM-dd}&dateEnd={1:yyyy-MM-dd}",
               _dateSelectedStart,
               _dateSelectedEnd);
        }

        async void LoadReport()
        {
            await StarLoading();

            // The request URL is built directly with '?' and the same yyyy-MM-dd dates rather than
            // from the session string.
            _r = await _serviceApi.GetWSGeneric<TopProduct>(string.Format("{0}?dateStart={1:yyyy-MM-dd}&dateEnd={2:yyyy-MM-dd}",
                EndPoint.SaleTopProductNotSale,
                   _dateSelectedStart,
                   _dateSelectedEnd), false);

            if (_r.Any())
            {
                // Numbers rows in list order, so three results get RowNumber 1, 2 and 3.
                int contador = 1;
                _r.ForEach(ew =>
                {
                    ew.RowNumber = contador++;
                });
                LW.IsVisible = true;
                LabelSearchLWEmpty.IsVisible = false;
                // The footer total is the row count, shown only when rows exist.
                StackLayoutFooter.BindingContext = new { total = _r.Count(), showFooter = true };
                LW.ItemsSource = _r;
            }
            else
            {
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                StackLayoutFooter.BindingContext = new { total = 0, showFooter = false };
            }

            await EndLoading(true);
        }

        /// <summary>
        /// Clears the selection so a tapped row does not stay highlighted.
        /// </summary>
        private void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var listview = sender as ListView;
            listview.SelectedItem = null;
        }
        
        async void TapGestureRecognizerSelectMonth_Tapped(Object sender, EventArgs e)
        {
            var p = new Global.PopUpSelectMonth();
            p.CallbackEventHandlerSelectedMonth += CallbackEventHandlerSelectedMonth;
            await PopupNavigation.Instance.PushAsync(p, true);
        }

        /// <summary>
        /// Keeps the current year and takes only the month from the popup.
        /// </summary>
        void CallbackEventHandlerSelectedMonth(object sender, MonthModel e)
        {
            _month = e;

            LabelSelectMonth.Text = e.Name;

            // The label colour follows the dashboard theme's dark setting.
            LabelSelectMonth.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
            _dateSelectedStart = new DateTime(_year.Value, _month.Number, 1);
            _dateSelectedEnd = new DateTime(_year.Value, _month.Number, DateTime.DaysInMonth(_year.Value, _month.Number));
            SetParametersSession();
            LoadReport();
        }

        async void TapGestureRecognizerSelectYear_Tapped(Object sender, EventArgs e)
        {
            var p = new Global.PopUpSelectYear(5, false);
            p.CallbackEventHandlerSelectedYear += CallbackEventHandlerSelectedYear;
            await PopupNavigation.Instance.PushAsync(p, true);
        }

        /// <summary>
        /// Keeps the current month, and DaysInMonth is recomputed, so February ends on the 29th in
        /// 2024 but on the 28th in 2023.
        /// </summary>
        void CallbackEventHandlerSelectedYear(object sender, Year e)
        {
            _year = e;
            LabelSelectYear.Text = e.Value.ToString();
            LabelSelectYear.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");

            _dateSelectedStart = new DateTime(_year.Value, _month.Number, 1);
            _dateSelectedEnd = new DateTime(_year.Value, _month.Number, DateTime.DaysInMonth(_year.Value, _month.Number));
            SetParametersSession();
            LoadReport();
        }
    }
}
