/*
 * Shows a per-sale profit margin report for a date range that starts as the current month. The
 * constructor stores the range in the shared Session filters and fills the pickers. It then wires
 * the picker events and pull-to-refresh, and sets the Session endpoints. Each trigger calls
 * LoadReport, which fetches rows, groups them into one line per sale, and fills the list and the
 * footer totals. Tapping a line fetches that sale's detail rows and opens them in a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Xaml;
using _belleno.Common;
using _belleno.CustomRenderers;
using _belleno.Model.Commercial.Resume;
using _belleno.Service;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;


namespace _belleno.View.Commercial.Report
{
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportProfitMargin : ViewBase
    {
        /// <summary>
        /// Holds the grouped rows bound to the list; it is replaced only when a load returns rows.
        /// </summary>
        public List<TopProfitMargin> _r = new List<TopProfitMargin>();
        ServiceApi _serviceApi = new ServiceApi();
        public ReportProfitMargin()
        {
            InitializeComponent();
            LW.ItemTemplate = new DataTemplate(new ProfitMarginCellTemplate().LoadDataTemplate);
            // The footer starts unfiltered until a load with data binds the totals.
            StackLayoutFooter.BindingContext = new { IsFiltered = false };
            // The range runs from day 1 to the month's last day; DaysInMonth gives 28 or 29 for
            // February, so leap years are covered.
            Session.FiltersView.StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            Session.FiltersView.EndDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));
            // The pickers show the range before their events are wired, so the report loads once,
            // below, with the endpoint already set.
            DatePickerStart.Date = Session.FiltersView.StartDate;
            DatePickerEnd.Date = Session.FiltersView.EndDate;
            DatePickerStart.DateSelected += DatePickerStart_DateSelected;
            DatePickerEnd.DateSelected += DatePickerEnd_DateSelected;
            // LoadReport is async void, so IsRefreshing is cleared as soon as the load starts, not
            // when it finishes.
            LW.RefreshCommand = new Command(() => {
                LoadReport();
                LW.IsRefreshing = false;
            });
            // LoadReport reads EndPointCurrent to build its request, so this must be set before
            // the call below.
            Session.EndPointCurrent = EndPoint.SaleProfitMargin;
            Session.EndPointCurrentDownloadXlsx = EndPoint.SaleInvoiceDownload;
            LoadReport();
        }

        private async void LoadReport()
        {
            await StarLoading();
            // The query string is rebuilt from the current filters on every load, with both dates
            // as yyyy-MM-dd.
            Session.EndPointCurrentParamaters = $"&dateStart={Session.FiltersView.StartDate:yyyy-MM-dd}&dateEnd={Session.FiltersView.EndDate:yyyy-MM-dd}";
            var r = await _serviceApi.GetWSGeneric<TopProfitMargin>($"{Session.EndPointCurrent}?{Session.EndPointCurrentParamaters}");
            if (r.Any())
            {
                var i = 1;
                // Rows sharing all six key fields merge into one sale line, and rows differing in
                // any of them stay separate. GroupBy keeps the order in which keys first appear,
                // so RowNumber counts 1, 2, 3… in that order.
                _r = r.GroupBy(r1 => new
                {
                    r1.Client,
                    r1.CreatedAt,
                    r1.ValueFinalSaleWithDiscount,
                    r1.FormPayment,
                    r1.ValueTaxDelivery,
                    r1.SaleId
                }).Select(_g =>
                {
                    // A sale's margin percentage is 100 minus cost as a share of price sold; e.g.
                    // cost 60 and price 80 gives (60 * 100 / 80 - 100) * -1 = 25. Zero or negative
                    // total cost reports 100 without dividing, a sale sold for nothing 0.
                    var _item = new TopProfitMargin()
                    {
                        Client = _g.Key.Client,
                        CreatedAt = _g.Key.CreatedAt,
                        ValueFinalSaleWithDiscount = _g.Key.ValueFinalSaleWithDiscount,
                        ProfitMarginValue = _g.Sum(ew => ew.ProfitMarginValue),
                        ProfitMarginPercentage = _g.Sum(ew => ew.PriceSold) == 0 ? 0 : _g.Sum(ew => ew.Cost) > 0
                                     ? ((_g.Sum(ew => ew.Cost) * 100 / _g.Sum(ew => ew.PriceSold)) - 100) * -1
                                     : 100,
                        Cost = _g.Sum(ew => ew.Cost),
                        SaleId = _g.Key.SaleId,
                        FormPayment = _g.Key.FormPayment,
                        ValueTaxDelivery = _g.Key.ValueTaxDelivery,
                    };
                    _item.RowNumber = i++;
                    return _item;
                }).ToList();

                LW.IsVisible = true;
                LabelSearchLWEmpty.IsVisible = false;

                var _Sum_Cost = _r.Sum(ew => ew.Cost);
                var _Sum_ValueFinalSaleWithDiscount = _r.Sum(ew => ew.ValueFinalSaleWithDiscount);
                // For each sale this adds the margin value and the delivery fee, and the total is
                // bound to the ValuePriceProfitabilityPercentage label.
                var SumCostWithTax = _r.Sum(ew => ew.ProfitMarginValue + ew.ValueTaxDelivery);
                var SumTaxDelivery = _r.Sum(ew => ew.ValueTaxDelivery);
                // Footer margin is revenue plus delivery fees minus cost, over revenue plus fees;
                // e.g. 900 revenue, 100 fees, 600 cost gives (1000 - 600) / 1000 * 100 = 40. There
                // zero denominator gives 0.
                var _Sum_TotalPersent = _Sum_ValueFinalSaleWithDiscount + SumTaxDelivery == 0 ? 0 : ((_Sum_ValueFinalSaleWithDiscount + SumTaxDelivery) - _Sum_Cost) / (_Sum_ValueFinalSaleWithDiscount + SumTaxDelivery) * 100;
                // The footer properties do not all match their names: ValuePriceCost shows the
                // delivery fee total and ValuePriceProfitTotal shows the cost total.
                StackLayoutFooter.BindingContext = new
                {
                    ValueFinalSaleWithDiscount = _r.Sum(ew => ew.ValueFinalSaleWithDiscount).FormatBRLSign(),
                    ValuePriceProfitabilityPercentage = SumCostWithTax.FormatBRLSign(),
                    ValuePriceProfitabilityPercentageTotal = _Sum_TotalPersent.FormatBRLNoSign(),
                    ValuePriceCost = _r.Sum(ew => ew.ValueTaxDelivery).FormatBRLNoSign(),
                    ValuePriceProfitability = _r.Sum(ew => ew.ProfitMarginValue).FormatBRLNoSign(),
                    ValuePriceProfitTotal = _Sum_Cost.FormatBRLNoSign(),
                    IsFiltered = true
                };
                LW.ItemsSource = _r;
            }
            else
            {
                // With no rows the list is hidden, the empty-search label is shown, and the footer
                // is reset to unfiltered.
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                StackLayoutFooter.BindingContext = new { Profit = 0, ProfitMargin = 0, IsFiltered = false };
            }
            // Loading ends here whether or not rows came back.
            await EndLoading(true);
        }        

        /// <summary>
        /// Only the tap animation runs here.
        /// </summary>
        async void TapGestureRecognizerSendMail_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
        }

        async void TapGestureRecognizerPrint_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
        }

        /// <summary>
        /// Setting the start date drops the time part and reloads the report on each change; the
        /// end picker below works the same way.
        /// </summary>
        private void DatePickerStart_DateSelected(object sender, DateChangedEventArgs e)
        {
            Session.FiltersView.StartDate = e.NewDate.Date;
            LoadReport();
        }

        private void DatePickerEnd_DateSelected(object sender, DateChangedEventArgs e)
        {
            Session.FiltersView.EndDate = e.NewDate.Date;
            LoadReport();
        }

        async void LW_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // Clearing the selection removes the row highlight after the tap.
            var _i = e.Item as TopProfitMargin;
            (sender as ListView).SelectedItem = null;
            await StarLoading();
            // This local list is not the field of the same name; it holds the detail rows for the
            // tapped sale, found by its SaleId.
            var _r = await _serviceApi.GetWSGeneric<TopProfitMargin>($"{EndPoint.SaleProfitMarginDetail}?saleId={_i.SaleId}");
            if (_r.Any())
            {
                await EndLoading(true);
                // The popup receives both the detail rows and the tapped summary line.
                await PopupNavigation.Instance.PushAsync(new PopUpProfitMarginDetail(_r, _i), true);
            }
            else await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
