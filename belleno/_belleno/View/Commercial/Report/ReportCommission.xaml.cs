/*
 * Shows a commission report for a chosen date range. The constructor sets the range to the current
 * month and loads the report at once. The date pickers only rewrite the shared query parameters in
 * Session. LoadReport fetches rows from the current endpoint, fills the list and sets a footer of
 * totals. Reloads come from pull-to-refresh or the tapped control, and tapping a row opens a
 * detail popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Common;
using _belleno.CustomRenderers;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Global;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportCommission : ViewBase
    {
        /// <summary>
        /// Holds the last fetched rows and is replaced on every load.
        /// </summary>
        public List<Commission> _r = new List<Commission>();

        readonly ServiceApi _serviceApi = new ServiceApi();

        public ReportCommission()
        {
            InitializeComponent();

            // The footer starts hidden until a load returns rows.
            StackLayoutFooter.BindingContext = new
            {
                ISVisible = false
            };

            Session.FiltersView = new FiltersView();

            Session.EndPointCurrent = EndPoint.SaleCommission;

            // Start is day 1 and end is DaysInMonth of this month, so a 30-day month gives day 1
            // to day 30.
            Session.FiltersView.StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            Session.FiltersView.EndDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));

            DatePickerStart.Date = Session.FiltersView.StartDate;
            DatePickerEnd.Date = Session.FiltersView.EndDate;

            LoadReport();

            // LoadReport is not awaited, so IsRefreshing is cleared as soon as the reload starts.
            LW.RefreshCommand = new Command(() =>
            {
                LoadReport();
                LW.IsRefreshing = false;
            });
        }

        void SetParametersSession()
        {
            // Appended after the endpoint and a "?", giving
            // "...?&dateStart=yyyy-MM-dd&dateEnd=yyyy-MM-dd"; the pickers call this but do not
            // reload.
            Session.EndPointCurrentParamaters = $"&dateStart={Session.FiltersView.StartDate:yyyy-MM-dd}&dateEnd={Session.FiltersView.EndDate:yyyy-MM-dd}";
        }

        async void LoadReport()
        {
            await StarLoading();

            _r = await _serviceApi.GetWSGeneric<Commission>(Session.EndPointCurrent + "?" + Session.EndPointCurrentParamaters, true);

            if (_r.Any())
            {
                LW.IsVisible = true;
                LabelSearchLWEmpty.IsVisible = false;

                // QuantitySales counts rows while QuantitySalesTotal adds each row's own quantity,
                // so rows of 2 and 3 sales give 2 and 5.
                StackLayoutFooter.BindingContext = new
                {
                    QuantitySales = _r.Count(),

                    QuantitySalesTotal = _r.Sum(ew => ew.QuantitySales),

                    ValueSales = _r.Sum(ew => ew.ValueSales).FormatBRLNoSign(),

                    ValueCommission = _r.Sum(ew => ew.ValueCommission).FormatBRLNoSign(),

                    ISVisible = true,
                };

                LW.ItemsSource = _r;
            }
            else
            {
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;

                // With no rows the footer gets zeros and fixed "0,00" strings and is hidden again.
                StackLayoutFooter.BindingContext = new
                {
                    QuantitySales = 0,

                    QuantitySalesTotal = 0,

                    ValueSales = "0,00",

                    ValueCommission = "0,00",

                    ISVisible = false,
                };
            }

            await EndLoading(true);
        }

        async void LW1_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var commission = e.Item as Commission;

            (sender as ListView).SelectedItem = null;

            await PopupNavigation.Instance.PushAsync(new PopUpCommissionDetail(commission), true);
        }

        void DatePickerStart_DateSelected(object sender, DateChangedEventArgs e)
        {
            Session.FiltersView.StartDate = e.NewDate.Date;

            SetParametersSession();
        }

        void DatePickerEnd_DateSelected(object sender, DateChangedEventArgs e)
        {
            Session.FiltersView.EndDate = e.NewDate.Date;

            SetParametersSession();
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The reload starts only after the tap animation finishes.
            await _animation.AnimateAsync(sender);

            LoadReport();
        }
    }
}
