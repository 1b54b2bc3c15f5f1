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
        public bool IsAdmin { get; set; }
        public bool IsDarkTheme { get; set; }
        public bool IsGraphicViewModeDash { get; set; }
        public bool IsSalesPendingSync { get; set; }
        public bool MobileDataOn { get; set; }
        /// <summary>
        /// Unread alerts exist.
        /// </summary>
        public bool PendingNotification { get; set; }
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
        public int QuantityClients { get; set; }
        public int QuantityPrinters { get; set; }
        public int QuantityProduct { get; set; }
        public int QuantityReports { get; set; }
        public int QuantitySales { get; set; }
        public int QuantitySalesHistoric { get; set; }
        public int QuantityStock { get; set; }
        public int QuantityBankSlip { get; set; }
        public int QuantityFiscalInvoiceMonth { get; set; }
        public int QuantityNFSeMonth { get; set; }
        public int ScheduledToday { get; set; }
        public decimal ValueBankSlipMonth { get; set; }
        public decimal ValueInvoiceDay { get; set; }
        public decimal ValueInvoiceWeek { get; set; }
        public decimal ValueInvoiceMonth { get; set; }
        public decimal ValueExpensesMonth { get; set; }
        /// <summary>
        /// Width of each dashboard shortcut, set by the main page from the chart width.
        /// </summary>
        [Ignore]
        public double WidthRequest { get; set; }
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
