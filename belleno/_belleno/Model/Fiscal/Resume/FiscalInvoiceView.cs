/*
 * Carries one NF-e as the server returns it and turns its status into the text and colour a list
 * shows. The status text falls back to the enum description whenever MessageResult is empty, so an
 * invoice rejected without a message still shows a label.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Fiscal.Resume
{
    /// <summary>
    /// An NF-e as the server lists and returns it after sending: number, key, protocol, status
    /// and the ICMS totals.
    /// </summary>
    public class FiscalInvoiceView : BaseModel
    {
        public Guid SaleId { get; set; }
        public int Number { get; set; }
        public string Serie { get; set; }
        public string KeyAccess { get; set; }
        public string ProtocolNumber { get; set; }
        public DateTime? DateProtocol { get; set; }
        public EFiscalInvoiceStatus FiscalInvoiceStatus { get; set; }
        public string MessageResult { get; set; }
        public string Client { get; set; }
        public string Document { get; set; }
        public string TypeSale { get; set; }
        /// <summary>
        /// Only Value gets a formatted text (ValueDetail, with the currency sign); the ICMS and ST
        /// bases and amounts below are kept as received.
        /// </summary>
        public decimal Value { get; set; }
        public decimal OtherValues { get; set; }
        public decimal ValueBaseICMS { get; set; }
        public decimal ValueICMS { get; set; }
        public decimal ValueBaseST { get; set; }
        public decimal ValueST { get; set; }

        /// <summary>
        /// CreatedAt comes from BaseModel, so a view not yet filled from the server shows the
        /// moment it was built on the device.
        /// </summary>
        public string CreatedAtDetail => CreatedAt.FormatDatePtBR();
        public string ValueDetail => Value.FormatBRLSign();
        /// <summary>
        /// Authorised and cancelled invoices show their status; the others the message of the tax
        /// office.
        /// </summary>
        public string FiscalInvoiceStatusDescription => FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice || FiscalInvoiceStatus == EFiscalInvoiceStatus.CancelamentoDeFiscalInvoiceHomologado || string.IsNullOrEmpty(MessageResult)
            ? FiscalInvoiceStatus.GetEnumDescription()
            : MessageResult;
        /// <summary>
        /// Only an authorised invoice gets the primary colour and a homologated cancellation the
        /// inactive one; every other status is drawn in the error colour.
        /// </summary>
        public Color ColorFiscalInvoiceStatusDetails => FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice ? ColorsApp.PrimaryColorApp
            : FiscalInvoiceStatus == EFiscalInvoiceStatus.CancelamentoDeFiscalInvoiceHomologado ? ColorsApp.Inactive
            : ColorsApp.Error;
    }
}
