using _belleno.Common;
using static _belleno.Common.Enums;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Fiscal.Resume
{
    /// <summary>
    /// A row of the NF-e report.
    /// </summary>
    public class TopFiscalInvoiceView
    {
        public int RowNumber { get; set; }
        public string Number { get; set; }
        public string ClientName { get; set; }
        /// <summary>
        /// The invoice is of a sale (not a return or other operation).
        /// </summary>
        public bool IsSale { get; set; }
        public decimal Value { get; set; }
        public DateTime DateReceipt { get; set; }
        public EFiscalInvoiceStatus FiscalInvoiceStatus { get; set; }
        public string MessageResult { get; set; }

        public string ValueDetail => Value.FormatBRLNoSign();
        public string DateReceiptDetail => DateReceipt.FormatDatePtBR();
        public string FiscalInvoiceStatusDetail => FiscalInvoiceStatus.GetEnumDescription();
        public Color ColorFiscalInvoiceStatusDetail => FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice ? ColorsApp.PrimaryColorApp : ColorsApp.Error;
    }
}
