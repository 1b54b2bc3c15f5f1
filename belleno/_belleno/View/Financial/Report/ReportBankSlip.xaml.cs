/*
 * Shows bank slips fetched from the service API in a grouped ListView, with one group per client,
 * a status colour for each slip and a footer total. The constructor sets the date range in the
 * shared Session.FiltersView and loads once. LoadReport builds the query from that session state
 * and fetches the list into _r, and Report then groups and binds it. Date pickers, pull-to-refresh
 * and the status filter popup all lead back to LoadReport, and the _fire flag stops picker events
 * raised by the code's own picker changes from starting extra loads. Tapping a row opens a detail
 * popup for the matching slip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportBankSlip : ViewBase
    {
        #region Var
        private string _url;
        /// <summary>
        /// Holds the slips as last returned by the service; a tapped row's slip is looked up here
        /// by OurNumberWithDV.
        /// </summary>
        public List<Model.Commercial.Resume.TopBankSlip> _r = new List<Model.Commercial.Resume.TopBankSlip>();

        /// <summary>
        /// Copy of _r that Report groups and totals.
        /// </summary>
        public List<Model.Commercial.Resume.TopBankSlip> _rFilter = new List<Model.Commercial.Resume.TopBankSlip>();
        private readonly ServiceApi _serviceApi = new ServiceApi();
        /// <summary>
        /// Gates reloads from the date picker handlers; it is cleared before the code sets the
        /// pickers itself and set back to true once LoadReport has bound the result.
        /// </summary>
        private bool _fire = true;
        /// <summary>
        /// Query string fragments built in LoadReport and reused by Report for
        /// Session.EndPointCurrentParamaters, so Report must run after LoadReport has set them.
        /// </summary>
        private string _date = "";
        private string _filter = "";
        private bool _returnDaily;
        #endregion

        #region Inits

        /// <summary>
        /// returnDaily asks the service for today's returns, showFilter shows the date pickers and
        /// resets the range to the current month, and title labels the page.
        /// </summary>
        public ReportBankSlip(bool returnDaily = false, bool showFilter = true,string title = "Boletos" )
        {
            InitializeComponent();
            _returnDaily = returnDaily;
            // Placeholder footer binding until Report binds the real totals.
            StackLayoutFooter.BindingContext = new
            {
                LabelValueFooter = false
            };
            if (showFilter)
            {
                Session.FiltersView = new Model.Global.FiltersView();
                // The range covers the whole current month, from day 1 to DateTime.DaysInMonth; in
                // a 30-day month that is day 1 to day 30.
                Session.FiltersView.StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

                Session.FiltersView.EndDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));

                // Cleared before the pickers are set, so their DateSelected handlers only copy the
                // dates into the session instead of each starting a load; the LoadReport call
                // below sets it back.
                _fire = false;
                DatePickerStart.Date = Session.FiltersView.StartDate.Date;
                DatePickerEnd.Date = Session.FiltersView.EndDate.Date;
            }
            else if (returnDaily)
            {
                // Today's returns start from a new FiltersView (every status, no text), so no
                // filter from an earlier screen narrows them; the range is just today.
                Session.FiltersView = new Model.Global.FiltersView();
                Session.FiltersView.StartDate = DateTime.Now;
                Session.FiltersView.EndDate = DateTime.Now;
            }
            // Otherwise the caller has preset the range and status in Session.FiltersView (the
            // report list's open, overdue and paid slips) and they are used as they are.

            StackLayoutDaily.IsVisible = showFilter;
            LabelTitle.Text = title;
            // The session keeps this report's endpoint both for the query and under the xlsx
            // download key.
            Session.EndPointCurrent = EndPoint.BankSlipReport;
            Session.EndPointCurrentDownloadXlsx = EndPoint.BankSlipReport;
            // LoadReport is async void, so IsRefreshing is cleared at once rather than after the
            // data arrives; Report also ends the refresh.
            LW.RefreshCommand = new Command(() =>
            {
                LoadReport();
                LW.IsRefreshing = false;
            });
            LoadReport();
        }
        #endregion

        #region Functions
        /// <summary>
        /// Being async void, callers cannot await it, so code after each call runs before the data
        /// arrives.
        /// </summary>
        private async void LoadReport()
        {
            await StarLoading();
            _date = _returnDaily ? "&returnDaily=true" : "";
            // The text filter is appended only when it has non-blank content.
            _filter = string.IsNullOrWhiteSpace(Session.FiltersView.Filter) ? "" : $"&filter={Session.FiltersView.Filter}";
            // Dates are sent as yyyy-MM-dd and the payment status as its integer enum value, with
            // the optional returnDaily and filter fragments last.
            _url = $"{Session.EndPointCurrent}?dateStart={Session.FiltersView.StartDate:yyyy-MM-dd}&dateEnd={Session.FiltersView.EndDate:yyyy-MM-dd}&status={(int)Session.FiltersView.BankSlipStatusPayment}&dateFilter={Session.FiltersView.DateBankSlipFilter}{_date}{_filter}";
            _r = await _serviceApi.GetWSGeneric<Model.Commercial.Resume.TopBankSlip>(_url, false);


            Report();
            // Re-enables picker-driven reloads after any picker change the code made before this
            // load.
            _fire = true;
            await EndLoading(true);
        }
        #endregion

        #region Functions
        private void Report()
        {
            // Stores the same parameters as the request, beginning with & instead of ?, in the
            // session alongside EndPointCurrent.
            Session.EndPointCurrentParamaters = $"&dateStart={Session.FiltersView.StartDate:yyyy-MM-dd}&dateEnd={Session.FiltersView.EndDate:yyyy-MM-dd}&status={(int)Session.FiltersView.BankSlipStatusPayment}&dateFilter={Session.FiltersView.DateBankSlipFilter}{_date}{_filter}";

            // With no slips, the list and legend are hidden, the empty message is shown, and the
            // footer is zeroed and hidden.
            if (!_r.Any())
            {
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                StackLayoutLegend.IsVisible = false;
                StackLayoutFooter.BindingContext = new
                {
                    LabelValueFooter = 0,
                    LabelFooter = 0,
                    IsVisible = false
                };
                LW.EndRefresh();
                return;
            }

            _rFilter = _r.ToList();

            if (!_rFilter.Any())
            {
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                StackLayoutLegend.IsVisible = true;
                StackLayoutFooter.BindingContext = new
                {
                    LabelValueFooter = 0,
                    LabelFooter = 0,
                    IsVisible = false
                };
                return;
            }
            // Groups by both ClientName and ClientId; each header shows the client name and the
            // sum of that client's values, formatted without a currency sign.
            var query = _rFilter.GroupBy(r1 => new
            {
                r1.ClientName,
                r1.ClientId
            }).Select(_g => new
            {
                _g.Key.ClientName,
                Value = _g.Sum(ew => ew.Value).FormatBRLNoSign(),
                _g.Key.ClientId
            });

            var dg = new ObservableCollection<Model.Global.ListViewGroupHeader>();

            foreach (var r1 in query)
            {
                var header = new Model.Global.ListViewGroupHeader()
                {
                    Header1 = r1.ClientName,
                    Header2 = r1.Value.ToString()
                };

                // Rows are picked by ClientId alone and sorted by installment number.
                foreach (var ew in from ew in _rFilter where ew.ClientId.Equals(r1.ClientId) orderby ew.InstallmentsNumber select ew)
                {
                    // Canceled, Error and ErrorUnknown slips are all shown as Canceled and
                    // coloured red, whatever their payment status.
                    var cancel = ew.BankSlipStatus == EBankSlipStatus.Canceled || ew.BankSlipStatus == EBankSlipStatus.Error || ew.BankSlipStatus == EBankSlipStatus.ErrorUnknown;

                    // Installment 3 of 12 becomes "03/12". Code carries OurNumberWithDV so a tap
                    // can find the slip in _r. Colours: cancelled is red, Paid is active,
                    // WaitingPay is orange, and Overdue or anything else is red, each taking the
                    // _dark or _light variant from the dashboard theme.
                    header.Add(new Model.Global.ItemsGroup()
                    {
                        ItemGroup1 = $"{ew.InstallmentsNumber.ToString().PadLeft(2, '0')}/{ew.Installments.ToString().PadLeft(2, '0')}",
                        ItemGroup2 = ew.OurNumber ?? "",
                        ItemGroup3 = ew.DueDate.FormatDatePtBR(),
                        ItemGroup4 = cancel ? EBankSlipStatus.Canceled.GetEnumShortName() : ew.BankSlipStatusPayment.GetEnumShortName(),
                        ItemGroup5 = ew.Value.FormatBRLNoSign(),
                        CircleColor = cancel ? Session.ThemeDashboard.IsDark ? "red_dark" : "red_light" : ew.BankSlipStatusPayment == EBankSlipStatusPayment.Paid ? Session.ThemeDashboard.IsDark ? "active_dark" : "active_light" : ew.BankSlipStatusPayment == EBankSlipStatusPayment.WaitingPay ? Session.ThemeDashboard.IsDark ? "orange_dark" : "orange_light" : ew.BankSlipStatusPayment == EBankSlipStatusPayment.Overdue ? Session.ThemeDashboard.IsDark ? "red_dark" : "red_light" : Session.ThemeDashboard.IsDark ? "red_dark" : "red_light",
                        Id = ew.ClientId,
                        Code = ew.OurNumberWithDV
                    });
                }

                dg.Add(header);
            }

            LW.IsVisible = true;
            LabelSearchLWEmpty.IsVisible = false;
            StackLayoutLegend.IsVisible = true;
            // The total leaves out Canceled, Error and PendingRegister slips, so ErrorUnknown
            // values still count; the count is of distinct OurNumber values, so slips sharing a
            // number count once.
            StackLayoutFooter.BindingContext = new
            {
                LabelValueFooter = _rFilter.Where(ew => ew.BankSlipStatus != EBankSlipStatus.Canceled && ew.BankSlipStatus != EBankSlipStatus.Error && ew.BankSlipStatus != EBankSlipStatus.PendingRegister).Sum(ew => ew.Value).FormatBRLSign(),
                LabelFooter = _rFilter.Select(ew => ew.OurNumber).Distinct().Count(),
                IsVisible =  true
            };
            LW.ItemsSource = dg;

            LW.EndRefresh();
        }
        #endregion

        #region DatePickerStartDateSelected
        private void DatePickerStart_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The session date is always updated; a reload follows only when _fire is set.
            Session.FiltersView.StartDate = e.NewDate.Date;
            if (_fire)
            {
                LoadReport();
            }
        }
        #endregion

        #region DatePickerEndDateSelected
        private void DatePickerEnd_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Same rule as the start picker: the end date is stored, and a reload runs only when
            // _fire is set.
            Session.FiltersView.EndDate = e.NewDate.Date;
            if (_fire)
            {
                LoadReport();
            }
        }
        #endregion

        #region ItemTapped
        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var r = e.Item as Model.Global.ItemsGroup;
            ((ListView)sender).SelectedItem = null;

            // Clearing the selection removes the row highlight; the slip is found in _r by the
            // row's Code, and the first match goes to the detail popup.
            var obj1 = _r.FirstOrDefault(ew => ew.OurNumberWithDV == r.Code);
            
            await PopupNavigation.Instance.PushAsync(new ReportBankSlipDetail(obj1));
        }
        #endregion

        #region TapGestureRecognizer_Tapped
        private async void TapGestureRecognizerSendMail_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await StarLoading();

            // The action shows the loading state for one second, then reports success without
            // calling the service.
            await Task.Delay(1000);

            await EndLoading(false, "Ação realizada com sucesso", false);
        }
        #endregion

        #region TapGestureRecognizer_Tapped
        private async void TapGestureRecognizerPrint_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await StarLoading();

            // Like the mail action, this waits one second and reports success without calling the
            // service.
            await Task.Delay(1000);

            await EndLoading(false, "Ação realizada com sucesso", false);
        }
        #endregion

        #region TapGestureRecognizerFilter_Tapped
        private async void TapGestureRecognizerFilter_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            var popUpFilterStatusBanckSlip = new PopUpFilterStatus();
            // The popup reports through this event, and the callback below then reloads.
            popUpFilterStatusBanckSlip.CallbackEventArgsFilterStatusBanckSlip += CallbackEventArgsFilterStatusBanckSlip;
            await PopupNavigation.Instance.PushAsync(popUpFilterStatusBanckSlip);
        }
        #endregion

        #region CallbackEventArgsFilterStatusBanckSlip
        private void CallbackEventArgsFilterStatusBanckSlip(object sender, EventArgs e)
        {
            // The pickers are synced from Session.FiltersView with _fire cleared, so their
            // handlers don't each start a load, and a single LoadReport runs with the popup's
            // choices; LoadReport restores _fire.
            _fire = false;
            DatePickerStart.Date = Session.FiltersView.StartDate.Date;
            DatePickerEnd.Date = Session.FiltersView.EndDate.Date;
            LoadReport();
        }
        #endregion
    }
}
