/*
 * Shows a list of fiscal invoices for a date range. LoadReport fetches the rows from the API using
 * the two date fields, numbers them, and shows either the list with a footer total or an
 * empty-state label. The date pickers and pull-to-refresh store new dates or simply reload through
 * the same method. Tapping a row that is not authorized opens a warning popup with its message.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Fiscal.Resume;
using _belleno.Model.Global;
using _belleno.Service;
using _belleno.View.Administration;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportFiscalInvoice : ViewBase
    {
        private ServiceApi _serviceApi = new ServiceApi();

        private DateTime _dateSelectedStart;
        private DateTime _dateSelectedEnd;

        public ReportFiscalInvoice()
        {
            // Default range runs from the first day of the current month to today, both sent as
            // yyyy-MM-dd dates; set before the layout, whose pickers show it.
            _dateSelectedStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            _dateSelectedEnd = DateTime.Now.Date;
            InitializeComponent();
            StackLayoutFooter.BindingContext = new { IsVisible = false };
            // Session holds the current endpoint, and LoadReport also stores its date query there,
            // so this state is shared outside the page.
            Session.EndPointCurrent = EndPoint.FiscalInvoiceReport;
            LoadReport();
            // LoadReport is async void and not awaited, so IsRefreshing is reset when the load
            // reaches its first await, not when the data arrives.
            LW.RefreshCommand = new Command(() => { LoadReport(); LW.IsRefreshing = false; });
        }

        /// <summary>
        /// Every call runs its own request between StarLoading and EndLoading, and the last one to
        /// finish sets the list and footer.
        /// </summary>
        private async void LoadReport()
        {
            await StarLoading();

            Session.EndPointCurrentParamaters = $"&dateStart={_dateSelectedStart:yyyy-MM-dd}&dateEnd={_dateSelectedEnd:yyyy-MM-dd}";
            var _itemFiscalInvoiceStatus = await _serviceApi.GetWSGeneric<TopFiscalInvoiceView>($"{EndPoint.FiscalInvoiceReport}?dateStart={_dateSelectedStart:yyyy-MM-dd}&dateEnd={_dateSelectedEnd:yyyy-MM-dd}", false);
            if (_itemFiscalInvoiceStatus.Any())
            {
                int counter = 1;
                // Row numbers start at 1 in the order the API returned the rows, so three rows get
                // 1, 2 and 3.
                _itemFiscalInvoiceStatus.ForEach(ew => ew.RowNumber = counter++);

                LW.IsVisible = true;
                LabelSearchLWEmpty.IsVisible = false;
                // The total counts only authorized sale rows. For example, authorized sales of 100
                // and 40, an authorized non-sale of 50 and a rejected sale of 30 give 140.
                StackLayoutFooter.BindingContext = new
                {
                    ValueTotal = _itemFiscalInvoiceStatus.Where(ew => ew.FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice && ew.IsSale).Sum(ew => ew.Value).FormatBRLSign(),
                    IsVisible = true
                };
                LW.ItemsSource = _itemFiscalInvoiceStatus;
            }
            else
            {
                LW.IsVisible = false;
                LabelSearchLWEmpty.IsVisible = true;
                // An empty result hides the footer, and its zero total is never formatted.
                StackLayoutFooter.BindingContext = new
                {
                    ValueTotal = 0,
                    IsVisible = false
                };
            }

            await EndLoading(true);
        }

        private async void TapGestureRecognizerSendMail_Tapped(object sender, EventArgs e)
        {
            // The mail and print taps only play the tap animation.
            await _animation.AnimateAsync(sender);
        }

        private async void TapGestureRecognizerPrint_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
        }

        private void DatePickerStart_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Dropping the time part keeps the stored dates aligned with the date-only query
            // format.
            _dateSelectedStart = e.NewDate.Date;
            LoadReport();
        }

        private void DatePickerEnd_DateSelected(object sender, DateChangedEventArgs e)
        {
            _dateSelectedEnd = e.NewDate.Date;
            LoadReport();
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The selection is cleared right after the tap so that the same row can be tapped
            // again.
            var deItemFiscalInvoiceStatusView = e.Item as TopFiscalInvoiceView;
            (sender as ListView).SelectedItem = null;

            // Authorized rows open nothing. Other rows show MessageResult, or
            // FiscalInvoiceStatusDetail when MessageResult is null.
            if (deItemFiscalInvoiceStatusView.FiscalInvoiceStatus != EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice)
                await PopupNavigation.Instance.PushAsync(new PopUpAlertDetail(new AlertView
                {
                    Description = deItemFiscalInvoiceStatusView.MessageResult ?? deItemFiscalInvoiceStatusView.FiscalInvoiceStatusDetail,
                    TypeAlert = ETypeAlert.Warning
                }), true);
        }
    }
}
