using static _belleno.Common.Enums;
using System;

namespace _belleno.Model.Global
{
    /// <summary>
    /// Filter state shared by the lists and reports through Session.FiltersView. A new instance
    /// covers the current calendar month, every status and every client, salesman and type.
    /// </summary>
    public class FiltersView
    {
        #region Properties
        public string Filter { get; set; }
        public DateTime StartDate { get; set; } = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        public DateTime EndDate { get; set; } = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month));
        /// <summary>
        /// When set, the lists send no period at all.
        /// </summary>
        public bool FilterAllPeriod { get; set; }
        /// <summary>
        /// Set once the user confirmed the filter popup.
        /// </summary>
        public bool Filtered { get; set; }
        public string FilterDateDetail => FilterAllPeriod ? "todo o período" : $"{StartDate:dd/MM/yyyy} a {EndDate:dd/MM/yyyy}";

        public Guid? ClientId { get; set; }
        public string ClientName { get; set; }
        public Guid? ApplicationUserId { get; set; }
        public string SalesmanName { get; set; }
        public bool ShowSalemanInactive { get; set; }
        public Guid? FormPaymentId { get; set; }
        public string FormPayment { get; set; }
        public Guid? TypeSaleId { get; set; }

        public bool FiscalInvoiceOnlyAuthorized { get; set; }
        public EBankSlipStatus BankSlipStatus { get; set; } = EBankSlipStatus.All;
        public EBankSlipStatusPayment BankSlipStatusPayment { get; set; } = EBankSlipStatusPayment.All;
        /// <summary>
        /// Date the slip reports filter on: "DueDate", "DateSale" or "DatePayment".
        /// </summary>
        public string DateBankSlipFilter { get; set; } = "DueDate";
        public ETypeReceivable TypeReceivable { get; set; } = ETypeReceivable.All;
        #endregion

        #region Report options
        /// <summary>
        /// Output choices of the report options popup; PDF and print are offered only by the
        /// reports that turn them on.
        /// </summary>
        public bool EnableShare { get; set; } = true;
        public bool EnableXLSX { get; set; } = true;
        public bool EnablePDF { get; set; }
        public bool EnablePrint { get; set; }
        public double EnableShareOpacity => EnableShare ? 1 : 0.3;
        public double EnableXLSXOpacity => EnableXLSX ? 1 : 0.3;
        public double EnablePDFOpacity => EnablePDF ? 1 : 0.3;
        public double EnablePrintOpacity => EnablePrint ? 1 : 0.3;
        #endregion
    }
}
