using _belleno.Common;
using static _belleno.Common.Enums;
using System;

namespace _belleno.Model.Financial
{
    /// <summary>
    /// Filter state for slip listings. By default it covers all statuses and filters on the due
    /// date.
    /// </summary>
    public class BankSlipStatusPaymentView
    {
        public EBankSlipStatusPayment BankSlipStatusPayment { get; set; } = EBankSlipStatusPayment.All;
        public string BankSlipStatusPaymentDescription
        {
            get
            {
                return BankSlipStatusPayment.GetEnumDescription().ToUpper();
            }
        }
        public string Cicle { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Plain text naming the date field to filter on, with "DueDate" as the default.
        /// </summary>
        public string DateFilter { get; set; } = "DueDate";

    }
}
