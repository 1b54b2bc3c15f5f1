/*
 * Describes one bank payment slip for a sale instalment. Its persisted columns hold the dates,
 * amounts, bank numbers, status and email/SMS reminder settings, while the [Ignore] members are
 * filled for screens and computed on each read. Most derived members depend on BankSlipStatus: the
 * permission flags decide which actions are enabled, the opacity values dim disabled actions to
 * half, and the colours and labels follow the status description. The DueDate, BankSlipStatus and
 * IsVisibleLoading setters raise notifications for the labels derived from them, so bound views
 * refresh after edits.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Global;
using SQLite;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace _belleno.Model.Financial
{
    /// <summary>
    /// Bank payment slip for one instalment of a sale, stored locally. Only members without
    /// [Ignore] are columns.
    /// </summary>
    [Table("BankSlip")]
    public class BankSlip : BaseModel
    {
        #region Properties

        /// <summary>
        /// Each new instance gets a fresh Guid, so a slip already has a key before it is inserted.
        /// </summary>
        [PrimaryKey]
        public Guid BankSlipId { get; set; } = Guid.NewGuid();

        private DateTime _DueDate;

        /// <summary>
        /// The setter raises both formatted date labels so that printed and weekday views follow
        /// edits.
        /// </summary>
        public DateTime DueDate
        {
            get { return _DueDate; }
            // Unlike BankSlipStatus, this setter writes the field directly and raises all three
            // notifications on every assignment, even when the date has not changed.
            set { _DueDate = value; OnPropertyChanged("DueDate"); OnPropertyChanged("DueDateDetailPrint"); OnPropertyChanged("DayOfWeekDetail"); }
        }
        /// <summary>
        /// This is a separate column from the ManualGenerated status value, and nothing in this
        /// class keeps the two in step.
        /// </summary>
        public bool ManualGenerated { get; set; }
        public DateTime DueDateBackup { get; set; }
        public bool DueDateAlter { get; set; }
        public DateTime DueDateFirst { get; set; }

        /// <summary>
        /// Only the account id is stored. The AccountBank object below is ignored and has to be
        /// filled separately for display.
        /// </summary>
        public Guid AccountBankId { get; set; }
        public DateTime DateDocument { get; set; }
        public string Barcode { get; set; }
        public string DigitableLine { get; set; }
        public string OurNumber { get; set; }
        public string DVOurNumber { get; set; }
        public string NumberDocument { get; set; }
        public int Installments { get; set; }
        public int InstallmentsNumber { get; set; }
        public decimal Value { get; set; }
        public decimal PercentInterest { get; set; }
        public decimal PercentMonth { get; set; }
        public decimal ValuePaid { get; set; }
        public int DaysToProtest { get; set; }
        public decimal PercentDiscount { get; set; }
        public string Instruction { get; set; }
        /// <summary>
        /// The sale link is persisted by id only. The Sale navigation property is not a column.
        /// </summary>
        public Guid SaleId { get; set; }

        /// <summary>
        /// New slips start pending registration until a status is assigned.
        /// </summary>
        private EBankSlipStatus _BankSlipStatus = EBankSlipStatus.PendingRegister;

        public EBankSlipStatus BankSlipStatus
        {
            get { return _BankSlipStatus; }
            // Raises the description and list colour because both are derived from the status.
            set { SetProperty(ref _BankSlipStatus, value); OnPropertyChanged("BankSlipStatus"); OnPropertyChanged("BankSlipStatusDetail"); OnPropertyChanged("StatusColorList"); }
        }

        //Controle Envio Mail, SMS
        public bool SendMailBeforeDueDate { get; set; }
        /// <summary>
        /// Each reminder offset defaults to one day. It takes effect only when the matching Send
        /// flag is set.
        /// </summary>
        public int SendMailBeforeDueDateDays { get; set; } = 1;
        public bool SendMailFirstAfterDueDate { get; set; }
        public int SendMailFirstAfterDueDateDays { get; set; } = 1;
        public bool SendMailSecondAfterDueDate { get; set; }
        public int SendMailSecondAfterDueDateDays { get; set; } = 1;

        public bool SendSMSBeforeDueDate { get; set; }
        public int SendSMSBeforeDueDateDays { get; set; } = 1;
        public bool SendSMSFirstAfterDueDate { get; set; }
        public int SendSMSFirstAfterDueDateDays { get; set; } = 1;
        public bool SendSMSSecondAfterDueDate { get; set; }
        public int SendSMSSecondAfterDueDateDays { get; set; } = 1;
        /// <summary>
        /// The due-date-day flags have no day offset, unlike the before and after reminders.
        /// </summary>
        public bool SendMailTodayDueDate { get; set; }
        public bool SendSMSTodayDueDate { get; set; }

        //Confirmação Pagamento
        public bool SendMailPaymentThanks { get; set; }
        /// <summary>
        /// Payment thank-you flags also carry no offset.
        /// </summary>
        public bool SendSMSPaymentThanks { get; set; }

        /// <summary>
        /// Nullable, so slips without this link store null.
        /// </summary>
        public Guid? LooseId { get; set; }

        #endregion

        #region ViewModel

        /// <summary>
        /// ValuePay is display-only and is lost on save, whereas ValuePaid above is a stored
        /// column.
        /// </summary>
        [Ignore]
        public decimal ValuePay { get; set; }
        [Ignore]
        public DateTime? DatePayment { get; set; }
        [Ignore]
        public string Error { get; set; }
        [Ignore]
        public string DateDocumentDetail => DateDocument.FormatDatePtBR();
        /// <summary>
        /// Because DueDateDetail appends the status text, this reads, for example, "Parcela 2 de 3
        /// com vencimento em 10/05/2024 - " followed by the status description.
        /// </summary>
        [Ignore]
        public string InstallmentsDetail => string.Format("Parcela {0} de {1} com vencimento em {2}", InstallmentsNumber, Installments, DueDateDetail);
        /// <summary>
        /// The print variant leaves out the due date and status and keeps only the instalment
        /// count.
        /// </summary>
        [Ignore]
        public string InstallmentsDetailPrint => string.Format("Parcela {0} de {1}", InstallmentsNumber, Installments);
        /// <summary>
        /// When no payment date is set, the waiting text is shown instead of a date.
        /// </summary>
        [Ignore]
        public string DatePaymentDetail => DatePayment.HasValue ? DatePayment.Value.FormatDatePtBR() : "Aguardando confirmação";
        [Ignore]
        public string ValuePayDetail => ValuePay.FormatBRLSign();
        [Ignore]
        public string ValueDetail => Value.FormatBRLSign();
        [Ignore]
        public decimal ValueFinalSale { get; set; }
        [Ignore]
        public string ValueFinalSaleDetail => ValueFinalSale.FormatBRLSign();
        [Ignore]
        public string ValueFinalSaleListDetail => ValueFinalSale.FormatBRLNoSign();

        //Item BankSlipFull
        [Ignore]
        public DateTime? DateCancellation { get; set; }
        [Ignore]
        public string ReasonCancellation { get; set; }
        [Ignore]
        public string PaymentConditionName { get; set; }
        [Ignore]
        public string ClientName { get; set; }
        [Ignore]
        public string CodeBank { get; set; }
        [Ignore]
        public string BankName { get; set; }
        [Ignore]
        public DateTime CreatedAtSale { get; set; }

        private bool _IsVisibleLoading;
        [Ignore]
        public bool IsVisibleLoading { get { return _IsVisibleLoading; } set { SetProperty(ref _IsVisibleLoading, value); OnPropertyChanged("IsVisibleLoading"); } }

        [Ignore]
        public string CreatedAtSaleDetail => CreatedAtSale.FormatDatePtBR();
        /// <summary>
        /// Joins the formatted date and the status description with " - ".
        /// </summary>
        [Ignore]
        public string DueDateDetail => DueDate.FormatDatePtBR() + " - " + BankSlipStatusDetail;
        [Ignore]
        public string DueDateDetailPrint => DueDate.FormatDatePtBR();
        [Ignore]
        public string DayOfWeekDetail => DueDate.GetNameDay();

        /// <summary>
        /// Red marks slips whose options are blocked. Registered and manually generated slips get
        /// the grey colour.
        /// </summary>
        [Ignore]
        public Color StatusColor => !PermittedOptions ? Color.FromHex("#FF3730") : Color.FromHex("#A1AEAE");

        /// <summary>
        /// Green only for ManualGenerated and Registered. Every other status, including the initial
        /// PendingRegister, is shown in red.
        /// </summary>
        [Ignore]
        public Color StatusColorList => BankSlipStatus == EBankSlipStatus.ManualGenerated || BankSlipStatus == EBankSlipStatus.Registered ? Color.FromHex("#27A683") : Color.FromHex("#FF3730");


        /// <summary>
        /// The instruction list is not a column and must be loaded separately.
        /// </summary>
        [Ignore]
        public List<BankSlipInstructions> Instructions { get; set; }
        [Ignore]
        public Sale Sale { get; set; }
        [Ignore]
        public AccountBank AccountBank { get; set; }
        /// <summary>
        /// Concatenation treats a null part as empty, so OurNumber "12345" with a null check digit
        /// gives "12345-".
        /// </summary>
        [Ignore]
        public string OurNumberWithDV => OurNumber + "-" + DVOurNumber;
        /// <summary>
        /// Reads the description attached to the enum value rather than its name.
        /// </summary>
        [Ignore]
        public string BankSlipStatusDetail => ((EBankSlipStatus)BankSlipStatus).GetEnumDescription();
        [Ignore]
        public bool HasError => BankSlipStatus == EBankSlipStatus.Error || BankSlipStatus == EBankSlipStatus.ErrorUnknown;
        /// <summary>
        /// This has the same condition as PermittedOptions, so sending and the general options
        /// enable together.
        /// </summary>
        [Ignore]
        public bool PermittedSend => BankSlipStatus == EBankSlipStatus.Registered || BankSlipStatus == EBankSlipStatus.ManualGenerated;
        /// <summary>
        /// True for every status except Canceled, Error and ErrorUnknown. A PendingRegister slip
        /// can therefore still be cancelled.
        /// </summary>
        [Ignore]
        public bool PermittedSendCancel => BankSlipStatus != EBankSlipStatus.Canceled && !HasError;
        [Ignore]
        public bool PermittedOptions => BankSlipStatus == EBankSlipStatus.Registered || BankSlipStatus == EBankSlipStatus.ManualGenerated;
        /// <summary>
        /// Only Canceled and Error block printing. ErrorUnknown still allows it.
        /// </summary>
        [Ignore]
        public bool PermittedOptionsPrinter => BankSlipStatus != EBankSlipStatus.Canceled && BankSlipStatus != EBankSlipStatus.Error;
        /// <summary>
        /// Each opacity maps its permission flag to 1.0 when allowed and 0.5 when not.
        /// </summary>
        [Ignore]
        public float OpacityOptions => !PermittedOptions ? 0.5f : 1.0f;
        [Ignore]
        public float OpacityOptionsPrinter => !PermittedOptionsPrinter ? 0.5f : 1.0f;
        [Ignore]
        public float OpacityOptionsResend => !PermittedSend ? 0.5f : 1.0f;
        [Ignore]
        public float OpacityOptionsCancel => !PermittedSendCancel ? 0.5f : 1.0f;
        [Ignore]
        public string IconBank
        {
            get
            {
                // Starts empty and stays empty when the code matches no case.
                string IconBank = string.Empty;

                // The bank code is compared as a number, so "001" and "1" map alike. Unlisted
                // codes give an empty icon name, and CodeBank must be set before this is read.
                switch (CodeBank.ToInt())
                {
                    case 1:
                        IconBank = "ic_bank_bb";
                        break;
                    case 33:
                        IconBank = "ic_bank_santander";
                        break;
                    case 104:
                        IconBank = "Bank104";
                        break;
                    case 341:
                        IconBank = "Bank341";
                        break;
                    case 237:
                        IconBank = "Bank237";
                        break;
                    case 748:
                        IconBank = "ic_bank_sicredi";
                        break;
                    case 756:
                        IconBank = "Bank756";
                        break;
                    default:
                        break;
                }

                return IconBank;
            }
        }

        #endregion


    }
}
