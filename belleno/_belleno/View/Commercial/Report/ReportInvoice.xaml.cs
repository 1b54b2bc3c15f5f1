/*
 * Shows an invoicing report page. The constructor puts a date range in the shared
 * Session.FiltersView and sets the sale-invoice endpoint. LoadReport then builds the query string
 * from those filters and fetches item-level rows. LoadReportDetail folds those rows into one row
 * per sale, groups the sales under each salesman in the main list, fills the footer totals and
 * builds the per-salesman and per-payment-form summary lists. Tapping a sale fetches its item
 * lines, spreads the discount over them and shows them in a popup, while the filter popup's
 * callback runs LoadReport again.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Global;
using _belleno.Service;
using _belleno.View.Global;
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportInvoice : ViewBase
    {
        /// <summary>
        /// Per-sale rows built by LoadReportDetail from r; LW_ItemTapped looks a sale up here by
        /// SaleId to pair it with its item lines.
        /// </summary>
        public List<TopProfitMargin> _r = new List<TopProfitMargin>();
        /// <summary>
        /// Raw rows as returned by the sale-invoice endpoint, several per sale; LoadReport replaces
        /// the whole list on every load.
        /// </summary>
        public List<TopProfitMargin> r = new List<TopProfitMargin>();
        ServiceApi _serviceApi = new ServiceApi();
        /// <summary>
        /// daily limits the range to today, and only then can showFilter hide the filter icon;
        /// otherwise the range is the whole current month. A fresh FiltersView replaces whatever
        /// Session held, and the templates are assigned before LoadReport fills the lists.
        /// </summary>
        public ReportInvoice(bool daily = false, bool showFilter = true, string title = "Faturamento")
        {

            InitializeComponent();

            LW.GroupHeaderTemplate = new DataTemplate(CreateInvoiceRowCell);
            LoadDataTemplate();
            LW.ItemTemplate = DataTemplate;
            LWSalesman.ItemTemplate = CreateSalesmanProfitTemplate();
            LWFormPayment.ItemTemplate = CreatePaymentItemTemplate();

            LabelTitle.Text = title;
            Session.FiltersView = new Model.Global.FiltersView();

            if (daily)
            {
                Session.FiltersView.StartDate = DateTime.Today;
                Session.FiltersView.EndDate = DateTime.Today;
                ImageFilter.IsVisible = showFilter;
            }
            else
            {
                Session.FiltersView.StartDate = ExtensionsMethods.GetFirstDayMonth(DateTime.Today);
                Session.FiltersView.EndDate = ExtensionsMethods.GetLastDayMonth(DateTime.Today);
            }

            // Session keeps the endpoints for this report next to the parameter string that
            // LoadReport stores.
            Session.EndPointCurrent = EndPoint.SaleInvoice;
            Session.EndPointCurrentDownloadXlsx = EndPoint.SaleInvoiceDownload;

            LoadReport();

            // LoadReport is async void, so it returns at its first await and IsRefreshing is
            // cleared at once; ImageLoading is what stays visible until the data arrives.
            LW.RefreshCommand = new Command(() =>
            {
                LoadReport();
                LW.IsRefreshing = false;
            });
        }

        /// <summary>
        /// Hides the report and shows the loader, builds the query from Session.FiltersView and
        /// fetches the rows into r. It then either hands them to LoadReportDetail or shows the
        /// empty label with a zeroed footer context.
        /// </summary>
        private async void LoadReport()
        {
            ImageLoading.IsVisible = true;
            StackLayoutReport.IsVisible = false;
            StackLayoutFooter.IsVisible = false;
            LabelSearchLWEmpty.IsVisible = false;

            // The client parameter is sent only when a client is chosen; the other filters are
            // always sent, even when empty.
            var clientId = Session.FiltersView.ClientId == null ? "" : $"&clientId={Session.FiltersView.ClientId.Value}";

            await Task.Delay(500);

            // Dates are sent as yyyy-MM-dd with no time part, and the string is kept in Session so
            // it stays with EndPointCurrent.
            Session.EndPointCurrentParamaters =
            $"&dateStart={Session.FiltersView.StartDate:yyyy-MM-dd}&dateEnd={Session.FiltersView.EndDate:yyyy-MM-dd}&filter={Session.FiltersView.Filter}" +
                        $"&applicationUserId={Session.FiltersView.ApplicationUserId}&formPaymentId={Session.FiltersView.FormPaymentId}" +
                        $"&showSalemanInactive={Session.FiltersView.ShowSalemanInactive}&typeSaleId={Session.FiltersView.TypeSaleId}{clientId}";

            Session.EndPointCurrent = EndPoint.SaleInvoice;

            // r is replaced, not appended to, so a reload never mixes old and new rows.
            r = await _serviceApi.GetWSGeneric<TopProfitMargin>($"{Session.EndPointCurrent}?{Session.EndPointCurrentParamaters}", false);

            if (r.Any())
            {
                LoadReportDetail();
            }
            else
            {
                StackLayoutReport.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                StackLayoutFooter.BindingContext = new { SaleCount = 0, ECommerceTaxDeliveryValue = 0 };
            }

            ImageLoading.IsVisible = false;
        }

        /// <summary>
        /// Turns the raw rows into per-sale rows, then feeds the grouped main list, the footer and
        /// both summary lists from them.
        /// </summary>
        private void LoadReportDetail()
        {
            var men = new List<TopProfitMargin>();
            var fom = new List<TopProfitMargin>();
            // RowNumber numbers the sales 1, 2, 3 in the order the groups come out of GroupBy,
            // which keeps the first-appearance order of r.
            int count = 1;
            // Rows that share all of these sale fields form one sale. Its margin is the items'
            // margin sum minus PercentDiscountSale, used here as an amount. The percentage divides
            // that margin by ValueFinalSaleWithDiscount and is 100 when the sale has no cost.
            // Example: margins 30 and 20, discount 10 and final value 200 give margin 40 and 20%.
            // The colour still uses the sum before the discount.
            _r = r.GroupBy(r => new { r.Client, r.CreatedAt, r.ValueFinalSaleWithDiscount, r.FormPayment, r.SaleId, r.ValueTaxDelivery, r.Salesman, r.PercentDiscountSale })
                    .Select(_g => new TopProfitMargin
                    {
                        Client = _g.Key.Client,
                        CreatedAt = _g.Key.CreatedAt,
                        ValueFinalSaleWithDiscount = _g.Key.ValueFinalSaleWithDiscount,
                        ProfitMarginValue = _g.Sum(ew => ew.ProfitMarginValue) - _g.Key.PercentDiscountSale,
                        ProfitMarginPercentage = _g.Sum(ew => ew.Cost) > 0 ? 
                                                ((_g.Sum(ew => ew.ProfitMarginValue) - _g.Key.PercentDiscountSale) / _g.Key.ValueFinalSaleWithDiscount) * 100 : 100,
                        Cost = _g.Sum(ew => ew.Cost),
                        SaleId = _g.Key.SaleId,
                        FormPayment = _g.Key.FormPayment,
                        Salesman = _g.Key.Salesman,
                        ValueTaxDelivery = _g.Key.ValueTaxDelivery,
                        ColorProfit = _g.Sum(ew => ew.ProfitMarginValue) == 0 ? Color.FromHex("#8B8E91") : _g.Sum(ew => ew.ProfitMarginValue) > 0 ? Color.FromHex("#009E72") : Color.FromHex("#FF3730"),
                        RowNumber = count++
                    }).ToList();

            var itemGroupHeaderList = new ObservableCollection<ListViewGroupHeader>();

            // One group per distinct salesman, in first-appearance order. men collects the same
            // totals for the summary list, storing the sales total in ProfitMarginValue.
            foreach (string _grup in _r.Select(ew => ew.Salesman).Distinct())
            {
                // Header2 shows the salesman's total of discounted sale values, not profit.
                decimal quantity = _r.Where(ew => ew.Salesman == _grup).Sum(ew => ew.ValueFinalSaleWithDiscount);

                var listViewGroupHeader = new ListViewGroupHeader
                {
                    Header1 = _grup,
                    Header2 = quantity.FormatBRLSign()
                };
                men.Add(new TopProfitMargin
                {
                    Salesman = _grup,
                    ProfitMarginValue = quantity
                });
                foreach (TopProfitMargin items in _r.Where(ew => ew.Salesman == _grup))
                {
                    // ItemGroup7 carries the SaleId as text so LW_ItemTapped can fetch the lines
                    // and find the sale again.
                    listViewGroupHeader.Add(new ItemsGroup
                    {
                        ItemGroup1 = items.Client,
                        ItemGroup2 = items.CreatedAtDetail,
                        ItemGroup3 = items.ValueFinalSaleWithDiscount.FormatBRLNoSign(),
                        ItemGroup4 = items.ProfitMarginValue.FormatBRLNoSign(),
                        ItemGroup5 = items.ProfitMarginPercentage.FormatBRLNoSign(),
                        ItemGroup6 = items.Cost.FormatBRLNoSign(),
                        ItemGroup7 = items.SaleId.ToString(),
                        ItemGroup8 = items.FormPayment,
                        ItemGroupColor = items.ColorProfit
                    });
                }
                itemGroupHeaderList.Add(listViewGroupHeader);
            }

            StackLayoutReport.IsVisible = true;

            // totalProfit is sale value minus cost and leaves out delivery tax, while the footer's
            // profit field adds delivery tax to the summed margins.
            var totalCost = _r.Sum(ew => ew.Cost);
            var totalSaleValue = _r.Sum(ew => ew.ValueFinalSaleWithDiscount);
            var totalProfit = totalSaleValue - totalCost;
            var totalPercentProfitMargin = _r.Sum(ew => ew.ProfitMarginValue) / r.Sum(ew => ew.PriceSold) * 100;
            var totalPercentProfitMarginWithTax = _r.Sum(ew => ew.ProfitMarginValue) + _r.Sum(ew => ew.ValueTaxDelivery);
            var totalECommerceTaxDeliveryValue = _r.Sum(ew => ew.ValueTaxDelivery);

            // Margin percentage with delivery tax counted as revenue: sales 1000, tax 50 and cost
            // 600 give (1050 - 600) / 1050 * 100, about 42.86.
            var t = ((totalSaleValue + totalECommerceTaxDeliveryValue) - totalCost) / (totalSaleValue + totalECommerceTaxDeliveryValue) * 100;

            StackLayoutFooter.BindingContext = new { sale = _r.Sum(ew => ew.ValueFinalSaleWithDiscount).FormatBRLNoSign(),
                profit = totalPercentProfitMarginWithTax.FormatBRLNoSign(),
                percent = t.FormatBRLNoSign(),
                percentColor = t == 0 ? ColorsApp.TextGray : t > 0 ? ColorsApp.PrimaryColorApp : ColorsApp.Error,
                cost = _r.Sum(ew => ew.Cost).FormatBRLNoSign(),
                ecommerceTax = totalECommerceTaxDeliveryValue.FormatBRLNoSign(),
                finalProfit = _r.Sum(ew => ew.ProfitMarginValue).FormatBRLNoSign(),
                profitWithoutTax = totalProfit.FormatBRLNoSign(),
                hasFooter = true
            };

            LW.ItemsSource = itemGroupHeaderList;

            // The footer and the empty label follow the list, so the footer shows only when there
            // is at least one salesman group.
            LW.IsVisible = itemGroupHeaderList.Any();
            LabelSearchLWEmpty.IsVisible = !LW.IsVisible;
            StackLayoutFooter.IsVisible = LW.IsVisible;

            // Each summary row is given 35 units so the list height fits all its rows; 4 salesmen
            // give 140.
            LWSalesman.HeightRequest = men.Count() * 35;

            // Largest sales total first.
            LWSalesman.ItemsSource = men.OrderByDescending(ew => ew.ProfitMarginValue);

            // Same totals as per salesman, but keyed by payment form; ProfitMarginValue again
            // holds the sales total.
            foreach (string _grup in _r.Select(ew => ew.FormPayment).Distinct())
            {
                decimal quantity = _r.Where(ew => ew.FormPayment == _grup).Sum(ew => ew.ValueFinalSaleWithDiscount);
                fom.Add(new TopProfitMargin
                {
                    FormPayment = _grup,
                    ProfitMarginValue = quantity
                });
            }

            LWFormPayment.HeightRequest = fom.Count() * 35;

            LWFormPayment.ItemsSource = fom.OrderByDescending(ew => ew.ProfitMarginValue);
        }

        /// <summary>
        /// The local _r is the tapped ItemsGroup and shadows the field, so the field is reached as
        /// this._r.
        /// </summary>
        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var _r = e.Item as ItemsGroup;
            (sender as ListView).SelectedItem = null;

            // StarLoading comes before the request, and EndLoading runs only on the branch with
            // lines.
            await StarLoading();
            var list = await _serviceApi.GetWSGeneric<TopProfitMargin>($"{EndPoint.SaleProfitMarginDetail}?saleId={ _r.ItemGroup7}", false);

            if (list.Any())
            {
                await EndLoading(true);

                // Matches on SaleId as text, since that is the form ItemGroup7 holds; the sale row
                // then takes the discount reported with the first line.
                var itemFiscalDocument = this._r.FirstOrDefault(ew => ew.SaleId.ToString() == _r.ItemGroup7);
                itemFiscalDocument.PercentDiscountSale = list.FirstOrDefault().PercentDiscountSale;

                // Share of the final value that the discount makes up: a discount of 10 on 200
                // gives 0.05.
                var percentDiscountAll = itemFiscalDocument.PercentDiscountSale / itemFiscalDocument.ValueFinalSaleWithDiscount;

                list.ForEach(ew =>
                {
                    // Each line loses its own PercentDiscountSale divided by the line count from
                    // its margin, and the sale-wide ratio from its price. With 2 lines each
                    // carrying 10 and a ratio of 0.05, margin 30 and price 120 end at 25 and 114.
                    ew.ProfitMarginValue = ew.ProfitMarginValue - ew.PercentDiscountSale / list.Count();
                    ew.PriceSold = ew.PriceSold - (ew.PriceSold * percentDiscountAll);
                });

                // This runs as a second pass so the percentage uses the margin and price already
                // adjusted above. Items with zero cost report 100, items sold for nothing 0.
                list.ForEach(ew =>
                {
                    ew.ProfitMarginPercentage = ew.Cost > 0 ? (ew.PriceSold == 0 ? 0 : ew.ProfitMarginValue / ew.PriceSold * 100) : 100;
                });

                await PopupNavigation.Instance.PushAsync(new PopUpProfitMarginDetail(list, itemFiscalDocument), true);
            }
            else
            {
                // With no lines, the popup on top of the stack is removed and nothing else is
                // shown.
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        /// <summary>
        /// A new filter popup is made on each tap, and its callback reloads the report.
        /// </summary>
        private async void TapGestureRecognizerFilter_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            var _popUpFilter = new PopUpFilter(ETypeFilter.ReportInvoice);
            _popUpFilter.CallbackEventArgsFilterGlobal += CallbackEventArgsFilterGlobal;
            await PopupNavigation.Instance.PushAsync(_popUpFilter, true);
        }

        /// <summary>
        /// LoadReport reads Session.FiltersView again, so the reload uses whatever filters are
        /// there now.
        /// </summary>
        private void CallbackEventArgsFilterGlobal(object sender, EventArgs e)
        {
            LoadReport();
        }

        /// <summary>
        /// Clearing SelectedItem stops the row from staying highlighted; the summary lists react to
        /// taps in no other way.
        /// </summary>
        private void LWSalesman_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        private void LWFormPayment_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }
    }
}
