using _belleno.Common;
using static _belleno.Common.Enums;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Financial
{
    /// <summary>
    /// Filter state for slip listings. By default it covers all statuses and filters on the due
    /// date.
    /// </summary>
    public class BankSlipStatusPaymentView
    {
        public EBankSlipStatusPayment BankSlipStatusPayment { get; set; } = EBankSlipStatusPayment.All;
        private string _BankSlipStatusPaymentDescription;
        /// <summary>
        /// The picker gives its own text; otherwise the status description in upper case.
        /// </summary>
        public string BankSlipStatusPaymentDescription
        {
            get
            {
                return _BankSlipStatusPaymentDescription ?? BankSlipStatusPayment.GetEnumDescription().ToUpper();
            }
            set => _BankSlipStatusPaymentDescription = value;
        }
        public string Cicle { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Plain text naming the date field to filter on, with "DueDate" as the default.
        /// </summary>
        public string DateFilter { get; set; } = "DueDate";

        public bool IsCurrent { get; set; }
        public string FontIsActive => !IsCurrent ? "Oxygen-Regular" : "Oxygen-Bold";
        public Color IsActiveColor => !IsCurrent ? Color.Gray : ColorsApp.PrimaryColorApp;
        /// <summary>
        /// The statuses ticked in the report filter are highlighted.
        /// </summary>
        public Color BackgroundCell => IsActive ? ColorsApp.PrimaryColorAppFrame : Color.Transparent;

    }
}
