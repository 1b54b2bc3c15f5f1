/*
 * Carries one bank slip row of the slip report with the payer's contact beside it; every field is
 * set from loaded data, and only the payment status is turned into text, through its enum
 * description.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using System;

namespace _belleno.Model.Commercial.Resume
{
    /// <summary>
    /// A bank slip in the slip report, with the payer's contact.
    /// </summary>
    public class TopBankSlip
    {
        public Guid ClientId { get; set; }
        public string ClientName { get; set; }
        public string CellPhone { get; set; }
        public string Address { get; set; }
        public string OurNumber { get; set; }
        public string OurNumberWithDV { get; set; }
        public int InstallmentsNumber { get; set; }
        public int Installments { get; set; }
        public DateTime DueDate { get; set; }
        public decimal Value { get; set; }
        public EBankSlipStatus BankSlipStatus { get; set; }
        public EBankSlipStatusPayment BankSlipStatusPayment { get; set; }

        /// <summary>
        /// Shows the enum's description text, not its member name.
        /// </summary>
        public string BankSlipStatusPaymentDetail => BankSlipStatusPayment.GetEnumDescription();
    }
}
