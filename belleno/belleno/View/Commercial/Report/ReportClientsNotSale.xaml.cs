/*
 * Shows a list of clients for a chosen month and year, loaded from the not-sale top-client
 * endpoint with a top of 30. The page keeps the selected month and year and derives a
 * first-to-last-day date range from them. That range is passed to the request and also written to
 * Session as a query string. The month and year popups call back into the page, which rebuilds the
 * range, refreshes the session parameters and reloads the list. The footer's binding context
 * carries the row count and whether the footer is shown.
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
using static _belleno.Common.ExtensionsMethods;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportClientsNotSale : ViewBase
    {
        /// <summary>
        /// Holds the rows from the last load and is replaced on each load.
        /// </summary>
        public List<TopClient> _r = new List<TopClient>();
        private ServiceApi _serviceApi = new ServiceApi();
        DateTime _dateSelectedStart;
        DateTime _dateSelectedEnd;
        MonthModel _month = new MonthModel();
        Year _year = new Year();

        public ReportClientsNotSale()
        {
            InitializeComponent();
            // The footer stays hidden until a load returns rows.
            StackLayoutFooter.BindingContext = new { ShowFooter = false };
            Session.EndPointCurrent = EndPoint.SaleTopClientNotSale;
            _month.Name = System.DateTime.Now.Month.GetNameMonth();
            _month.Number = System.DateTime.Now.Month;
            _year.Value = System.DateTime.Now.Year;
            LabelSelectMonth.Text = _month.Name.ToUpper();
            LabelSelectYear.Text = _year.Value.ToString();
            // The range always starts on day 1 of the selected month.
            _dateSelectedStart = new System.DateTime(_year.Value, _month.Number, 1);
            // The last day comes from DaysInMonth, which counts leap years. For example, February
            // 2024 gives 29, so the range runs from 2024-02-01 to 2024-02-29.
            _dateSelectedEnd = new System.DateTime(
                _year.Value,
                System.DateTime.Now.Month,
                System.DateTime.DaysInMonth(_year.Value, System.DateTime.Now.Month)
            );
            LoadReport();
            SetParametersSession();
        }

        private void SetParametersSession()
        {
            // Uses the same yyyy-MM-dd format as the request in LoadReport, so the session string
            // matches the range that was loaded.
            Session.EndPointCurrentParamaters = $"&dateStart={_dateSelectedStart:yyyy-MM-dd}&dateEnd={_dateSelectedEnd:yyyy-MM-dd}";
        }

        /// <summary>
        /// This is async void, so callers can't await it. The constructor and callbacks carry on
        /// before the data arrives.
        /// </summary>
        async void LoadReport()
        {
            await StarLoading();

            // Asks for at most 30 rows within the selected range.
            _r = await _serviceApi.GetWSGeneric<TopClient>($"{EndPoint.SaleTopClientNotSale}" +
                $"?top={30}" +
                $"&dateStart={_dateSelectedStart:yyyy-MM-dd}" +
                $"&dateEnd={_dateSelectedEnd:yyyy-MM-dd}", false);

            if (_r.Any())
            {
                // Numbers the rows from 1 in the order returned. For example, three clients get 1,
                // 2 and 3.
                int i = 1;
                _r.ForEach(ew => ew.RowNumber = i++);
                LW.IsVisible = true;
                LabelSearchLWEmpty.IsVisible = false;
                StackLayoutFooter.BindingContext = new { Quantity = _r.Count(), ShowFooter = true };
                LW.ItemsSource = _r;
            }
            else
            {
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                // An empty result shows the empty label and hides the footer with a quantity of 0.
                StackLayoutFooter.BindingContext = new { Quantity = 0, ShowFooter = false };
            }

            // Closes the loading state opened by StarLoading at the start of this method.
            await EndLoading(true);
        }

        /// <summary>
        /// Clears the selection so a tapped row does not stay highlighted.
        /// </summary>
        private void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        private async void TapGestureRecognizerSelectMonth_Tapped(object sender, EventArgs e)
        {
            var q = new PopUpSelectMonth();
            // The callback is subscribed before the popup is shown, so a choice made in the popup
            // reaches this page.
            q.CallbackEventHandlerSelectedMonth += CallbackEventHandlerSelectedMonth;
            await PopupNavigation.Instance.PushAsync(q);
        }

        private void CallbackEventHandlerSelectedMonth(object sender, MonthModel e)
        {
            _month = e;
            LabelSelectMonth.Text = e.Name;
            // Once a month is picked, the label colour follows whether the dashboard theme is
            // dark.
            LabelSelectMonth.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
            // Pairs the new month with the year already kept, so changing the month leaves the
            // year as it was.
            _dateSelectedStart = new System.DateTime(_year.Value, _month.Number, 1);
            _dateSelectedEnd = new System.DateTime(_year.Value, _month.Number, System.DateTime.DaysInMonth(_year.Value, _month.Number));
            SetParametersSession();
            LoadReport();
        }

        private async void TapGestureRecognizerSelectYear_Tapped(object sender, EventArgs e)
        {
            var q = new PopUpSelectYear(5, false);
            q.CallbackEventHandlerSelectedYear += CallbackEventHandlerSelectedYear;
            await PopupNavigation.Instance.PushAsync(q);
        }

        private void CallbackEventHandlerSelectedYear(object sender, Year e)
        {
            _year = e;
            LabelSelectYear.Text = e.Value.ToString();
            LabelSelectYear.TextColor = Session.ThemeDashboard.IsDark ? Color.FromHex("#E3EEF9") : Color.FromHex("#1B1D1E");
            // Pairs the new year with the kept month. DaysInMonth is recomputed because February's
            // length depends on the year.
            _dateSelectedStart = new System.DateTime(_year.Value, _month.Number, 1);
            _dateSelectedEnd = new System.DateTime(_year.Value, _month.Number, System.DateTime.DaysInMonth(_year.Value, _month.Number));
            SetParametersSession();
            LoadReport();
        }
    }
}
