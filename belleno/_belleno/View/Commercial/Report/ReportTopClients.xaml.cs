/*
 * Shows a ranked list of top clients by invoice value for one calendar month, picked through month
 * and year popups. The selected month and year give a first-to-last-day range. Each change
 * recomputes that range, writes it into the shared Session parameters, then reloads. LoadReport
 * asks the service for 30 records sorted by invoice value, descending, and then either fills the
 * list and a footer total or shows the empty label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Common;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Global;
using _belleno.Service;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportTopClients : ViewBase
    {
        private DateTime _dateSelectedStart;
        private DateTime _dateSelectedEnd;
        public List<TopClient> _r = new List<TopClient>();
        private readonly ServiceApi _serviceApi = new ServiceApi();
        private MonthModel _month = new MonthModel();
        private Year _year = new Year();

        public ReportTopClients()
        {
            InitializeComponent();

            // Starts the footer with DataNotNull false, so bindings on it show the no-data state
            // until a load finds rows.
            this.StackLayoutFooter.BindingContext = new { DataNotNull = false };

            // LoadReport is async void and not awaited here, so IsRefreshing is cleared as soon as
            // it yields, which can be before the fetch finishes.
            LW.RefreshCommand = new Command(() =>
            {
                LoadReport();
                LW.IsRefreshing = false;
            });

            Session.EndPointCurrent = _belleno.Common.EndPoint.SaleTopClient;

            _month.Name = DateTime.Now.Month.GetNameMonth();
            _month.Number = DateTime.Now.Month;

            _year.Value = DateTime.Now.Year;

            this.LabelSelectMonth.Text = _month.Name.ToUpper();
            this.LabelSelectYear.Text = _year.Value.ToString();

            _dateSelectedStart = new DateTime(_year.Value, _month.Number, 1);
            // The last day comes from DateTime.DaysInMonth, so February in a leap year ends on day
            // 29 and otherwise on day 28.
            _dateSelectedEnd = new DateTime(_year.Value, DateTime.Now.Month, DateTime.DaysInMonth(_year.Value, DateTime.Now.Month));

            SetParametersSession();

            // Loaded only once the period is set, so the first request already asks for the
            // current month.
            LoadReport();
        }

        private void SetParametersSession()
        {
            // Mirrors the date range in LoadReport's query, so anything reading Session sees the
            // same period; it must run after the range fields change.
            Session.EndPointCurrentParamaters = $"&dateStart={_dateSelectedStart:yyyy-MM-dd}&dateEnd={_dateSelectedEnd:yyyy-MM-dd}";
        }

        private async void LoadReport()
        {
            await StarLoading();

            _r = await _serviceApi.GetWSGenericPaiging<TopClient>($"{EndPoint.SaleTopClient}?records=30&dateStart={_dateSelectedStart:yyyy-MM-dd}&dateEnd={_dateSelectedEnd:yyyy-MM-dd}&order=ValueInvoice&direction=DESC", false);

            if (_r.Any())
            {
                int i = 1;
                // Numbers rows from 1 in the order returned, so the three largest invoice values
                // get ranks 1, 2 and 3.
                _r.ForEach(ew => ew.RowNumber = i++);

                this.LW.IsVisible = true;
                this.LabelSearchLWEmpty.IsVisible = false;

                // The total sums only the returned rows and is formatted as a string, while the
                // empty branch binds an integer 0.
                this.StackLayoutFooter.BindingContext = new { Total = _r.Sum(ew => ew.ValueInvoice).FormatBRLSign(), DataNotNull = true };

                LW.ItemsSource = _r;
            }
            else
            {
                this.LW.IsVisible = false;
                this.LabelSearchLWEmpty.IsVisible = true;
                this.StackLayoutFooter.BindingContext = new { Total = 0, DataNotNull = false };
            }

            await EndLoading(true);
        }
       
        /// <summary>
        /// Clearing the selection stops a tapped row from staying highlighted.
        /// </summary>
        private void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        private async void TapGestureRecognizerSelectMonth_Tapped(object sender, EventArgs e)
        {
            var popup = new Global.PopUpSelectMonth();

            // The handler is attached before the popup is pushed, so the chosen month reaches
            // CallbackEventHandlerSelectedMonth.
            popup.CallbackEventHandlerSelectedMonth += CallbackEventHandlerSelectedMonth;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup, true);
        }

        private void CallbackEventHandlerSelectedMonth(object sender, MonthModel e)
        {

            _month = e;
            this.LabelSelectMonth.Text = e.Name;
            // The label colour follows the dashboard theme, light text on dark and dark text on
            // light.
            this.LabelSelectMonth.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");

            // Keeps the current year and applies the new month, so both edges of the range move
            // together.
            _dateSelectedStart = new DateTime(_year.Value, _month.Number, 1);
            _dateSelectedEnd = new DateTime(_year.Value, _month.Number, DateTime.DaysInMonth(_year.Value, _month.Number));

            SetParametersSession();

            LoadReport();

        }

        private async void TapGestureRecognizerSelectYear_Tapped(object sender, EventArgs e)
        {
            var popup = new Global.PopUpSelectYear(5, false);

            popup.CallbackEventHandlerSelectedYear += CallbackEventHandlerSelectedYear;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup, true);
        }

        private void CallbackEventHandlerSelectedYear(object sender, Year e)
        {

            _year = e;
            this.LabelSelectYear.Text = e.Value.ToString();
            this.LabelSelectYear.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");

            // Same range as the month handler, built from the new year, so switching February
            // between leap and non-leap years moves the end day between 29 and 28.
            _dateSelectedStart = new DateTime(_year.Value, _month.Number, 1);
            _dateSelectedEnd = new DateTime(_year.Value, _month.Number, DateTime.DaysInMonth(_year.Value, _month.Number));

            SetParametersSession();

            LoadReport();
        }
    }
}
