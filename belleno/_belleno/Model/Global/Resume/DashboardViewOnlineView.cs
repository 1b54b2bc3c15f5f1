using SQLite;
using System;
using System.Collections.Generic;

namespace _belleno.Model.Global.Resume
{
    /// <summary>
    /// Online figures of the main page as the server computes them, cached in one row. The
    /// weekday entries (DayOffWeek, Value, ValueLast, HeightGraphic*) are also used by the main
    /// page to draw the chart bars of this week and the last one.
    /// </summary>
    public class DashboardViewOnlineView
    {
        [PrimaryKey]
        public Guid DashboardViewOnlineViewId { get; set; } = Guid.NewGuid();

        #region Quantities
        public int Client { get; set; }
        public int Product { get; set; }
        public int Sale { get; set; }
        public int BankSlip { get; set; }
        public int FiscalInvoice { get; set; }
        public int NFSe { get; set; }
        public int ScheduledToday { get; set; }
        /// <summary>
        /// Number of the company's last sale, whichever device made it.
        /// </summary>
        public int NumberLastSale { get; set; }
        public decimal QuantityStock { get; set; }
        public decimal Expense { get; set; }
        /// <summary>
        /// Balance of the paid loose bank slips, as the server words it.
        /// </summary>
        public string BalanceBankSlipDetail { get; set; }
        #endregion

        #region Invoice
        public decimal InvoiceCurrentDay { get; set; }
        public decimal InvoiceCurrentWeek { get; set; }
        public decimal InvoiceLastWeek { get; set; }
        public decimal InvoiceCurrentMonth { get; set; }
        public decimal InvoiceCurrentYear { get; set; }
        public decimal InvoiceCurrentMonday { get; set; }
        public decimal InvoiceCurrentTuesday { get; set; }
        public decimal InvoiceCurrentWednesday { get; set; }
        public decimal InvoiceCurrentThursday { get; set; }
        public decimal InvoiceCurrentFriday { get; set; }
        public decimal InvoiceCurrentSaturday { get; set; }
        public decimal InvoiceCurrentSunday { get; set; }
        public decimal InvoiceCurrentLastMonday { get; set; }
        public decimal InvoiceCurrentLastTuesday { get; set; }
        public decimal InvoiceCurrentLastWednesday { get; set; }
        public decimal InvoiceCurrentLastThursday { get; set; }
        public decimal InvoiceCurrentLastFriday { get; set; }
        public decimal InvoiceCurrentLastSaturday { get; set; }
        public decimal InvoiceCurrentLastSunday { get; set; }
        #endregion

        #region Chart
        [Ignore]
        public DayOfWeek DayOffWeek { get; set; }
        [Ignore]
        public decimal Value { get; set; }
        [Ignore]
        public decimal ValueLast { get; set; }
        [Ignore]
        public double HeightGraphic { get; set; }
        [Ignore]
        public double HeightGraphicLast { get; set; }
        #endregion

        [Ignore]
        public bool Success { get; set; } = true;
        [Ignore]
        public List<string> Errors { get; set; } = new List<string>();
    }
}
