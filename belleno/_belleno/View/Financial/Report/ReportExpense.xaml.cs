/*
 * Loads expenses for a date range from the TopExpense endpoint, groups them by expense type into a
 * grouped list, and shows a footer with the total. The constructor sets the range, stores a query
 * suffix in Session and loads the data. Both date pickers and pull-to-refresh reload through the
 * same path. Session.FiltersView holds the dates that both LoadReport and SetParametersSession
 * read, so a new date is stored before either of them runs.
 */
using _belleno.Common;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Financial.Resume;
using _belleno.Model.Global;
using _belleno.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportExpense : ViewBase
    {
        public List<TopProfitMargin> _r = new List<TopProfitMargin>();
        ServiceApi _serviceApi = new ServiceApi();

        public ReportExpense()
        {
            // Defaults the filter to the current month, from the first day to the last; for
            // example, February 2024 gives the 1st to the 29th. Set before the layout, whose
            // pickers show it.
            Session.FiltersView.StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            Session.FiltersView.EndDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));

            InitializeComponent();          

            // The footer stays hidden until a load finds rows.
            StackLayoutFooter.BindingContext = new { IsVisible = false };

            SetParametersSession();
            Session.EndPointCurrent = EndPoint.TopExpense;

            LoadReport();

            LW.RefreshCommand = new Command(() =>
            {
                // LoadReport is async void and is not awaited, so IsRefreshing is cleared as soon
                // as the fetch starts, not when it ends.
                LoadReport();

                LW.IsRefreshing = false;
            });
        }

        async void LoadReport()
        {
            await StarLoading();

            // Dates go into the query as yyyy-MM-dd; February 2024 gives
            // dateStart=2024-02-01&dateEnd=2024-02-29.
            var r = await _serviceApi.GetWSGeneric<TopExpense>($"{EndPoint.TopExpense}?dateStart={Session.FiltersView.StartDate:yyyy-MM-dd}&dateEnd={Session.FiltersView.EndDate:yyyy-MM-dd}");
            if (r.Any())
            {
                // Sums Value for each expense type and formats the sum for the group header; rows
                // of type A worth 10 and 5 give one header A showing 15.
                var result = r.GroupBy(_g => _g.TypeExpense).Select(_g => new { TypeExpense = _g.Key, Value = _g.Sum(ew => ew.Value).FormatBRLNoSign() });
                ObservableCollection<ListViewGroupHeader> _list1 = new ObservableCollection<ListViewGroupHeader>();
                foreach (var pr in result)
                {
                    ListViewGroupHeader l = new ListViewGroupHeader
                    {
                        Header1 = pr.TypeExpense,
                        Header2 = pr.Value.ToString()
                    };

                    // Each group is filled by filtering the full result again, so rows keep their
                    // fetched order within a group, and empty Details show "Sem detalhes".
                    foreach (var p in r.Where(w => w.TypeExpense == pr.TypeExpense))
                        l.Add(new ItemsGroup() { ItemGroup1 = p.ReleaseDate.FormatDatePtBR(), ItemGroup2 = p.Value.FormatBRLNoSign(), ItemGroup3 = string.IsNullOrEmpty(p.Details) ? "Sem detalhes" : p.Details });

                    _list1.Add(l);
                }

                LW.IsVisible = true;
                LabelSearchLWEmpty.IsVisible = false;
                // Quantity counts distinct expense types, not rows; three rows over two types give
                // 2.
                StackLayoutFooter.BindingContext = new { Total = r.Sum(ew => ew.Value).FormatBRLSign(), Quantity = r.Select(w => w.TypeExpense).Distinct().Count(), IsVisible = true };

                LW.ItemsSource = _list1;
            }
            else
            {
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                // With no rows, the list is hidden and the empty-search label is shown instead.
                StackLayoutFooter.BindingContext = new { Total = 0, Quantity = 0, IsVisible = false };
            }

            await EndLoading();
        }

        async void TapGestureRecognizerSendMail_Tapped(object sender, EventArgs e)
        {
            // Mail and print taps only animate the tapped view.
            await _animation.AnimateAsync(sender);
        }

        async void TapGestureRecognizerPrint_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
        }

        void DatePickerStart_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Date drops the time of day, so the range is stored as whole days.
            Session.FiltersView.StartDate = e.NewDate.Date;

            SetParametersSession();

            LoadReport();
        }

        void DatePickerEnd_DateSelected(object sender, DateChangedEventArgs e)
        {
            Session.FiltersView.EndDate = e.NewDate.Date;

            SetParametersSession();

            LoadReport();
        }

        /// <summary>
        /// Clears the selection so a tapped row does not stay highlighted.
        /// </summary>
        void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        void SetParametersSession()
        {
            // These are the same dates that LoadReport sends, but with a leading & so the text can
            // be added to another query.
            Session.EndPointCurrentParamaters = $"&dateStart={Session.FiltersView.StartDate:yyyy-MM-dd}&dateEnd={Session.FiltersView.EndDate:yyyy-MM-dd}";
        }
    }
}
