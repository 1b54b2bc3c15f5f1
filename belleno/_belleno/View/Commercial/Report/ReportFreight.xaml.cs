/*
 * Shows a freight report for a date range, grouped either by product or by client, with an
 * optional salesman filter. Constructing the page resets the shared Session to this report's type,
 * endpoint and current-month dates, then fetches rows through ServiceApi and lists the salesmen
 * from the local repository. Every reload clears Session.Report, fetches the rows again and
 * rebuilds the groups with ByProduct or ByClient, which fill both the list and Session.Report.
 * SetParametersSession keeps Session.EndPointCurrentParamaters in step with the dates, grouping
 * and salesman whenever one of them changes, and OnDisappearing clears that shared state again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Global;
using _belleno.Repository;
using _belleno.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportFreight : ViewBase
    {
        private readonly ServiceApi _serviceApi = new ServiceApi();

        /// <summary>
        /// Rows from the most recent completed fetch; both grouping methods read from it.
        /// </summary>
        private List<TopFreight> r = new List<TopFreight>();

        /// <summary>
        /// False groups by product and true groups by client; the filter tap flips it.
        /// </summary>
        private bool _defaultByClient;

        private string _salesmanSelected;

        /// <summary>
        /// Guid.Empty or null means no salesman is chosen, and the salesman parameter is sent
        /// empty.
        /// </summary>
        private Guid? _salesmanSelectedId = Guid.Empty;

        private readonly Repository<Salesman> _repositorySalesman = new Repository<Salesman>();

        /// <summary>
        /// Raised on each LoadReport call so that a slower, older fetch can tell it has been
        /// overtaken.
        /// </summary>
        private int _loadVersion;

        public ReportFreight()
        {
            InitializeComponent();
            LW.GroupHeaderTemplate = CreateFreightItemTemplate();
            LW.ItemTemplate = new DataTemplate(LoadDataTemplate);

            Session.TypeReport = ETypeReport.Freight;
            Session.Report = new System.Collections.ObjectModel.ObservableCollection<ListViewGroupHeader>();
            Session.EndPointCurrent = EndPoint.SaleFreight;
            // The range covers the whole current month; for example, in a 30-day month the end
            // date is the 30th, because DaysInMonth supplies the last day.
            Session.FiltersView.StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            Session.FiltersView.EndDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));
            DatePickerStart.Date = Session.FiltersView.StartDate;
            DatePickerEnd.Date = Session.FiltersView.EndDate;
            Session.FiltersView.EnablePDF = true;
            Session.FiltersView.EnablePrint = true;
            // The footer stays hidden until a load has produced rows.
            StackLayoutFooter.BindingContext = new { ShowFooter = false };
            // The pickers above rebuild the parameters only when their date changes.
            SetParametersSession();
            LoadReport();
            LoadSalesman();

            // LoadReport is async void, so IsRefreshing is reset as soon as the load starts, not
            // when the fetch ends; the loading overlay covers the wait.
            LW.RefreshCommand = new Command(() =>
            {
                LoadReport();
                LW.IsRefreshing = false;
            });
        }

        #region Load

        private void LoadSalesman()
        {
            var list = _repositorySalesman.GetAll();
            // Each salesman row gets 35 units, so with 4 salesmen the list is 140 high and shows
            // every row without scrolling inside it.
            LWSalesman.HeightRequest = list.Count() * 35;
            LWSalesman.ItemsSource = list.OrderBy(ew => ew.SalesmanName);
        }

        private void SetParametersSession()
        {
            string _order = _defaultByClient ? "client" : "product";
            // The result feeds Session, while LoadReport builds its own query without orderBy
            // because it does the grouping locally.
            string _sell = (_salesmanSelectedId == null || _salesmanSelectedId == Guid.Empty) ? "" : _salesmanSelectedId.ToString();
            Session.EndPointCurrentParamaters = $"&startDate={Session.FiltersView.StartDate:yyyy-MM-dd}&endDate={Session.FiltersView.EndDate:yyyy-MM-dd}&orderBy={_order}&salesman={_sell}";
        }

        private async void LoadReport()
        {
            // The version is captured before the first await, so any load started during the fetch
            // makes this one stale.
            var version = ++_loadVersion;
            await StarLoading();
            // The shared report is emptied up front, so while the fetch runs no old groups remain
            // to export.
            Session.Report.Clear();
            string _sell = (_salesmanSelectedId == null || _salesmanSelectedId == Guid.Empty) ? "" : _salesmanSelectedId.ToString();
            var result = await _serviceApi.GetWSGeneric<TopFreight>($"{EndPoint.SaleFreight}?startDate={Session.FiltersView.StartDate:yyyy-MM-dd}&endDate={Session.FiltersView.EndDate:yyyy-MM-dd}&salesman={_sell}", false);
            // A load overtaken by a newer one only takes down its own loading overlay.
            if (version != _loadVersion)
            {
                await EndLoading(true);
                return;
            }
            r = result;
            if (r.Any())
            {
               if (_defaultByClient)
                {
                    LabelBy.Text = "AGRUPADO POR CLIENTE";
                    LabelByHeader.Text = "AGRUPAR POR PRODUTO";
                    ByClient();
                }
               else
                {
                    LabelBy.Text = "AGRUPADO POR PRODUTO";
                    LabelByHeader.Text = "AGRUPAR POR CLIENTE";
                    ByProduct();
                }

            }
            else
            {
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                // An empty result resets the footer totals to zero and hides it.
                StackLayoutFooter.BindingContext = new { QuantityTotal = 0, ClientTotal = 0, ShowFooter = false };
            }

            await EndLoading(true);
        }
        #endregion

        #region Method 

        private void ByProduct()
        {
            // Both the local name filter and the server's salesman id filter apply, and a null
            // name lets every row through.
            var filter = r.Where(ew => ew.Salesman == _salesmanSelected || _salesmanSelected == null);
            // Rows with the same product are summed: (P1,C1,3), (P1,C2,2), (P2,C1,4) give P1 with
            // 5 and P2 with 4.
            var groups = filter.GroupBy(r1 => r1.Product)
                  .Select(_g => new
                  {
                      Product = _g.Key,
                      QuantityItem = _g.Sum(ew => ew.QuantityItem)
                  });
            foreach (var pr in groups)
            {
                var p = new ListViewGroupHeader()
                {
                    Header1 = pr.Product,
                    Header2 = pr.QuantityItem.ToString(),
                    TypeReport = ETypeReport.FreightProduct,
                    Period = $"{DatePickerStart.Date.FormatDatePtBR(false,false)} - {DatePickerEnd.Date.FormatDatePtBR(false,false)}",
                    Header3 = (_salesmanSelected == null) ? "TODOS" : _salesmanSelected
                };

                // The group's children are the matching rows themselves, one per row. In the
                // example above, P1 lists C1 with 3 and C2 with 2.
                foreach (var pp in filter.Where(ew => ew.Product == p.Header1))
                {
                    // Each item copies the group's key and total next to its own client and
                    // quantity.
                    p.Add(new ItemsGroup
                    {
                        ItemGroup1 = pp.Client,
                        ItemGroup2 = pp.QuantityItem.ToString(),
                        Header1 = p.Header1,
                        Header2 = p.Header2
                    });
                }
                Session.Report.Add(p);
            }

            LW.IsVisible = true;
            LabelSearchLWEmpty.IsVisible = false;
            // The totals cover all filtered rows; in the example, the quantity is 9 and the client
            // count is 2, because the distinct clients are C1 and C2.
            StackLayoutFooter.BindingContext = new { QuantityTotal = filter.Sum(ew => ew.QuantityItem), ClientTotal = filter.Select(ew => ew.Client).Distinct().Count(), ShowFooter = true };
            LW.ItemsSource = Session.Report;

        }


        /// <summary>
        /// Mirrors ByProduct with the roles swapped: groups are keyed by client and the items list
        /// products.
        /// </summary>
        private void ByClient()
        {
            var filter = r.Where(ew => ew.Salesman == _salesmanSelected || _salesmanSelected == null);
            var groups = filter.GroupBy(r1 => r1.Client)
                   .Select(_g => new
                   {
                       Client = _g.Key,
                       QuantityItem = _g.Sum(ew => ew.QuantityItem)
                   });
            foreach (var pr in groups)
            {
                var p = new ListViewGroupHeader()
                {
                    Header1 = pr.Client,
                    Header2 = pr.QuantityItem.ToString(),
                    TypeReport = ETypeReport.FreightClient,
                    Period = $"{DatePickerStart.Date.FormatDatePtBR(false,false)} - {DatePickerEnd.Date.FormatDatePtBR(false,false)}",
                    Header3 = (_salesmanSelected == null) ? "TODOS" : _salesmanSelected
                };

                foreach (var pp in filter.Where(ew => ew.Client == p.Header1))
                {
                    p.Add(new ItemsGroup
                    {
                        ItemGroup1 = pp.Product,
                        ItemGroup2 = pp.QuantityItem.ToString(),
                        Header1 = p.Header1,
                        Header2 = p.Header2
                    });
                }
                Session.Report.Add(p);
            }

            LW.IsVisible = true;
            LabelSearchLWEmpty.IsVisible = false;
            // ClientTotal counts distinct clients here too, so it equals the number of groups.
            StackLayoutFooter.BindingContext = new { QuantityTotal = filter.Sum(ew => ew.QuantityItem), ClientTotal = filter.Select(ew => ew.Client).Distinct().Count(), ShowFooter = true };
            LW.ItemsSource = Session.Report;

        }
        #endregion

        #region Events

        /// <summary>
        /// Changing a date only rebuilds the parameters; the list is not refetched until a reload
        /// is triggered.
        /// </summary>
        private void DatePickerStart_DateSelected(object sender, DateChangedEventArgs e)
        {
            Session.FiltersView.StartDate = e.NewDate.Date;
            SetParametersSession();
        }

        private void DatePickerEnd_DateSelected(object sender, DateChangedEventArgs e)
        {
            Session.FiltersView.EndDate = e.NewDate.Date;
            SetParametersSession();
        }

        /// <summary>
        /// Choosing a salesman sets both the name used for local filtering and the id sent to the
        /// server, then refetches.
        /// </summary>
        private void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var selecionado = e.Item as Salesman;
            (sender as ListView).SelectedItem = null;
            _salesmanSelected = selecionado.SalesmanName;
            _salesmanSelectedId = selecionado.ApplicationUserId;
            SetParametersSession();
            LoadReport();

        }

        /// <summary>
        /// Report rows only clear their selection; tapping one triggers nothing else.
        /// </summary>
        private void LW1_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }


        private async void TapGestureRecognizerFilter_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Switching the grouping refetches the rows instead of regrouping r in place.
            _defaultByClient = !_defaultByClient;
            SetParametersSession();
            LoadReport();
        }
        #endregion

        protected override void OnDisappearing()
        {
            // Clears the shared report so another page does not export stale freight groups, and
            // takes back the PDF and print options and the report type, which only this report offers.
            Session.Report.Clear();
            Session.FiltersView.EnablePDF = false;
            Session.FiltersView.EnablePrint = false;
            Session.TypeReport = null;
            base.OnDisappearing();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Reloads with whatever dates and salesman are currently set, which is how date
            // changes reach the list.
            LoadReport();
        }

    }
}
