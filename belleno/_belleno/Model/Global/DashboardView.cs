using _belleno.Common;
using SQLite;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace _belleno.Model.Global
{
    /// <summary>
    /// Figures and flags of the main page, kept in the single row of table Dashboard
    /// (Session.Dashboard). The key keeps its default, so every save replaces that one row.
    /// </summary>
    [Table("Dashboard")]
    public class DashboardView : BaseModel
    {
        [PrimaryKey]
        public Guid DashboardId { get; set; }

        #region Flags
        public bool HasAccess { get; set; }
        private bool _IsAdmin;
        public bool IsAdmin { get => _IsAdmin; set { SetProperty(ref _IsAdmin, value); OnPropertyChanged(nameof(HasShortcuteAdministration)); } }
        public bool IsDarkTheme { get; set; }
        public bool IsGraphicViewModeDash { get; set; }
        public bool IsSalesPendingSync { get; set; }
        public bool MobileDataOn { get; set; }
        private bool _PendingNotification;
        /// <summary>
        /// Unread alerts exist.
        /// </summary>
        public bool PendingNotification { get => _PendingNotification; set { SetProperty(ref _PendingNotification, value); OnPropertyChanged(nameof(ImageSincronizeNotifier)); OnPropertyChanged(nameof(ColorImageSincronizeNotifier)); } }
        /// <summary>
        /// Local changes wait for upload.
        /// </summary>
        public bool SyncPending { get; set; }
        /// <summary>
        /// Asks the main page to reload its figures when it shows again.
        /// </summary>
        public bool UpdateDashboard { get; set; }
        #endregion

        #region Sync
        public DateTime LastSync { get; set; }
        /// <summary>
        /// Suffix appended to the delta-sync routes: only records changed since the last sync are
        /// asked for (all of them before the first sync).
        /// </summary>
        [Ignore]
        public string LastSyncSincWeb => "?lastSync=" + LastSync.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        #endregion

        #region Figures
        public int NumberLastSale { get; set; }
        private int _QuantityClients;
        public int QuantityClients { get => _QuantityClients; set => SetProperty(ref _QuantityClients, value); }
        private int _QuantityPrinters;
        public int QuantityPrinters { get => _QuantityPrinters; set { SetProperty(ref _QuantityPrinters, value); OnPropertyChanged(nameof(ImagePrinter)); OnPropertyChanged(nameof(ColorPrinterOnlineOffline)); } }
        private int _QuantityProduct;
        public int QuantityProduct { get => _QuantityProduct; set => SetProperty(ref _QuantityProduct, value); }
        private int _QuantityReports;
        public int QuantityReports { get => _QuantityReports; set => SetProperty(ref _QuantityReports, value); }
        private int _QuantitySales;
        public int QuantitySales { get => _QuantitySales; set => SetProperty(ref _QuantitySales, value); }
        private int _QuantitySalesHistoric;
        public int QuantitySalesHistoric { get => _QuantitySalesHistoric; set => SetProperty(ref _QuantitySalesHistoric, value); }
        private int _QuantityStock;
        public int QuantityStock { get => _QuantityStock; set => SetProperty(ref _QuantityStock, value); }
        private int _QuantityBankSlip;
        public int QuantityBankSlip { get => _QuantityBankSlip; set => SetProperty(ref _QuantityBankSlip, value); }
        private int _QuantityFiscalInvoiceMonth;
        public int QuantityFiscalInvoiceMonth { get => _QuantityFiscalInvoiceMonth; set => SetProperty(ref _QuantityFiscalInvoiceMonth, value); }
        private int _QuantityNFSeMonth;
        public int QuantityNFSeMonth { get => _QuantityNFSeMonth; set => SetProperty(ref _QuantityNFSeMonth, value); }
        private int _ScheduledToday;
        public int ScheduledToday { get => _ScheduledToday; set => SetProperty(ref _ScheduledToday, value); }
        public decimal ValueBankSlipMonth { get; set; }
        public decimal ValueInvoiceDay { get; set; }
        public decimal ValueInvoiceWeek { get; set; }
        public decimal ValueInvoiceMonth { get; set; }
        private decimal _ValueExpensesMonth;
        public decimal ValueExpensesMonth { get => _ValueExpensesMonth; set => SetProperty(ref _ValueExpensesMonth, value); }
        private double _WidthRequest;
        /// <summary>
        /// Width of each dashboard shortcut, set by the main page from the chart width.
        /// </summary>
        [Ignore]
        public double WidthRequest { get => _WidthRequest; set => SetProperty(ref _WidthRequest, value); }
        #endregion

        #region Return Object as Text
        /// <summary>
        /// Printer icon: a printer is configured or not.
        /// </summary>
        [Ignore]
        public string ImagePrinter => QuantityPrinters > 0 ? "\ue8ad" : "\ue9cf";
        [Ignore]
        public Color ColorPrinterOnlineOffline => QuantityPrinters > 0 ? ColorsApp.PrimaryColorApp : ColorsApp.Inactive;
        /// <summary>
        /// Bell icon: active while unread alerts exist.
        /// </summary>
        [Ignore]
        public string ImageSincronizeNotifier => PendingNotification ? "\ue7f7" : "\ue7f4";
        [Ignore]
        public Color ColorImageSincronizeNotifier => PendingNotification ? ColorsApp.BellAlert : ColorsApp.LabelHeaderFlow;
        [Ignore]
        public bool HasShortcuteAdministration => IsAdmin;
        #endregion
    }
}
