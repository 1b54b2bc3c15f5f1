/*
 * Holds one bank slip row from the server and derives its display text, colors and action flags.
 * Only the two status properties notify bindings: each setter also raises change events for the
 * texts and colors computed from that status, so bound labels refresh when a status changes after
 * load. The other fields are plain auto-properties, so changes to them do not notify.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Financial.Resume
{
    /// <summary>
    /// A bank slip as the server lists it (history, pendencies, loose slips), with the payer and
    /// the state of its registration and payment.
    /// </summary>
    public class BankSlipView : BaseModel
    {
        #region Properties
        public Guid BankSlipId { get; set; }
        public Guid SaleId { get; set; }
        public DateTime? CreatedAtSale { get; set; }
        public string Client { get; set; }
        public string Document { get; set; }
        public string CellPhone { get; set; }
        public string Address { get; set; }
        public string OurNumber { get; set; }
        public string OurNumberWithDV { get; set; }
        public int InstallmentsNumber { get; set; }
        public int Installments { get; set; }
        public DateTime DueDate { get; set; }
        public decimal Value { get; set; }
        public decimal ValuePaid { get; set; }
        /// <summary>
        /// Addresses of this slip's PDF and of all the sale's slips.
        /// </summary>
        public string Url { get; set; }
        public string UrlAll { get; set; }

        private EBankSlipStatus _BankSlipStatus;
        public EBankSlipStatus BankSlipStatus
        {
            get => _BankSlipStatus;
            set
            {
                // SetProperty raises the event for BankSlipStatus only on a real change, but the
                // three derived names below are raised on every set, even with the same value.
                SetProperty(ref _BankSlipStatus, value);
                OnPropertyChanged(nameof(BankSlipStatusDescription));
                OnPropertyChanged(nameof(BankSlipStatusDetail));
                OnPropertyChanged(nameof(ColorBankSlipStatusDetails));
            }
        }

        private EBankSlipStatusPayment _BankSlipStatusPayment;
        public EBankSlipStatusPayment BankSlipStatusPayment
        {
            get => _BankSlipStatusPayment;
            set
            {
                // Same pattern as BankSlipStatus: the payment text and color are raised on every
                // set, while BankSlipStatusPayment itself is raised only on a change.
                SetProperty(ref _BankSlipStatusPayment, value);
                OnPropertyChanged(nameof(BankSlipStatusPaymentDetail));
                OnPropertyChanged(nameof(ColorBankSlipStatusPaymentDetails));
            }
        }
        #endregion

        #region ViewModel
        /// <summary>
        /// A slip paid by hand counts as paid just like one settled through the bank.
        /// </summary>
        public bool IsPaid => BankSlipStatusPayment == EBankSlipStatusPayment.Paid || BankSlipStatusPayment == EBankSlipStatusPayment.ManualPaid;
        /// <summary>
        /// Only a slip registered at the bank can be cancelled, sent or paid by hand.
        /// </summary>
        public bool PermittedOptions => BankSlipStatus == EBankSlipStatus.Registered || BankSlipStatus == EBankSlipStatus.ManualGenerated;
        /// <summary>
        /// Needs a registered or manually generated slip whose payment is not cancelled: Registered
        /// with Cancel gives false, ManualGenerated with WaitingPay gives true.
        /// </summary>
        public bool AllowManualPaid => PermittedOptions && BankSlipStatusPayment != EBankSlipStatusPayment.Cancel;

        public string ClientFantasyDetail => Client;
        /// <summary>
        /// InstallmentsNumber 2 and Installments 5 give "Parcela 2 de 5".
        /// </summary>
        public string InstallmentsDetailPrint => string.Format("Parcela {0} de {1}", InstallmentsNumber, Installments);
        public string DueDateDetail => DueDate.FormatDatePtBR();
        public string ValueDetail => Value.FormatBRLSign();
        public string ValuePaidDetail => ValuePaid.FormatBRLSign();
        /// <summary>
        /// The description and the short name come from the same enum value, giving a long and a
        /// short label for one status.
        /// </summary>
        public string BankSlipStatusDescription => BankSlipStatus.GetEnumDescription();
        public string BankSlipStatusDetail => BankSlipStatus.GetEnumShortName();
        public string BankSlipStatusPaymentDetail => BankSlipStatusPayment.GetEnumDescription();
        public Color ColorBankSlipStatusDetails
        {
            get
            {
                // Registered and ManualGenerated share the primary color, PendingRegister and
                // Resend share the alert color, and any other value, including one not listed
                // here, falls to the error color.
                switch (BankSlipStatus)
                {
                    case EBankSlipStatus.Registered:
                    case EBankSlipStatus.ManualGenerated:
                        return ColorsApp.PrimaryColorApp;
                    case EBankSlipStatus.PendingRegister:
                    case EBankSlipStatus.Resend:
                        return ColorsApp.BellAlert;
                    default:
                        return ColorsApp.Error;
                }
            }
        }
        public Color ColorBankSlipStatusPaymentDetails
        {
            get
            {
                // Paid and ManualPaid get the primary color, WaitingPay gets the alert color, and
                // every other payment state, such as Cancel, gets the error color.
                switch (BankSlipStatusPayment)
                {
                    case EBankSlipStatusPayment.Paid:
                    case EBankSlipStatusPayment.ManualPaid:
                        return ColorsApp.PrimaryColorApp;
                    case EBankSlipStatusPayment.WaitingPay:
                        return ColorsApp.BellAlert;
                    default:
                        return ColorsApp.Error;
                }
            }
        }
        #endregion
    }
}
