/*
 * Represents one installment of a receivable, stored in the SQLite table AccountsReceivableRelease
 * and bound to editing screens. Only members without [Ignore] are persisted: sale id, schedule
 * date, amounts, installment numbers and the key. Callers fill in the rest for display. Setters
 * raise change notifications for the dependent detail properties. The status decides whether the
 * installment can still be edited, through ChangePermitted and its opacity. Value and ValueEntry
 * share one backing field, as do ValueReceived and ValueReceivedEntry.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Global;
using SQLite;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Financial
{
    [Table("AccountsReceivableRelease")]
    public class AccountsReceivableRelease : BaseModel
    {
        #region Properties

        private EStatusAccountPayableReceivable _StatusAccountPayableReceivable;
        public Guid SaleId { get; set; }
        private DateTime _DateScheduled;

        /// <summary>
        /// Also notifies DateScheduledDetail because that text is derived from this date.
        /// </summary>
        public DateTime DateScheduled
        {
            get { return _DateScheduled; }
            set
            {
                _DateScheduled = value;
                OnPropertyChanged("DateScheduled");
                OnPropertyChanged("DateScheduledDetail");
            }
        }

        private decimal _Value;

        /// <summary>
        /// Writes the shared field through SetProperty, then reassigns it from ValueEntry, which
        /// reads that same field, so _Value ends at the new value. ValueDetailWithSign is notified
        /// because it is derived from it.
        /// </summary>
        public decimal Value
        {
            get { return _Value; }
            set
            {
                SetProperty(ref _Value, value);
                _Value = ValueEntry;
                OnPropertyChanged("Value");
                OnPropertyChanged("ValueDetailWithSign");
            }
        }

        /// <summary>
        /// Entry-facing twin of Value on the same backing field, so a change through either is seen
        /// by both and raises the same notifications.
        /// </summary>
        public decimal ValueEntry
        {
            get { return _Value; }
            set
            {
                SetProperty(ref _Value, value);
                OnPropertyChanged("Value");
                OnPropertyChanged("ValueDetailWithSign");
            }
        }
        public int InstallmentsNumber { get; set; }
        public int Installments { get; set; }

        [Ignore]
        public Guid AccountsReceivableId { get; set; }

        private decimal _ValueReceived;
        /// <summary>
        /// Not persisted, and its plain setter raises no notification. ValueReceivedEntry writes
        /// the same field and notifies the balance and received texts.
        /// </summary>
        [Ignore]
        public decimal ValueReceived { get { return _ValueReceived; } set { _ValueReceived = value; } }

        public decimal ValueReceivedEntry
        {
            get { return _ValueReceived; }
            set
            {
                SetProperty(ref _ValueReceived, value);
                OnPropertyChanged("ValueBalanceDetail");
                OnPropertyChanged("ValueReceivedDetail");
            }
        }

        /// <summary>
        /// Ordinal label, so InstallmentsNumber 2 gives "2º recebimento".
        /// </summary>
        [Ignore]
        public string InstallmentsDetail => string.Format("{0}º recebimento", InstallmentsNumber);
        [Ignore]
        public DateTime? DateScheduledBackup { get; set; }
        [Ignore]
        public bool DateScheduledAlter { get; set; }
        [Ignore]
        public DateTime? DateReceived { get; set; }
        [Ignore]
        public string Description { get; set; }
        /// <summary>
        /// A status change also notifies ChangePermitted, ChangePermitteOpacity and IsVisible
        /// because all three are computed from it.
        /// </summary>
        [Ignore]
        public EStatusAccountPayableReceivable StatusAccountPayableReceivable
        {
            get => _StatusAccountPayableReceivable;
            set
            {
                SetProperty(ref _StatusAccountPayableReceivable, value);
                OnPropertyChanged("StatusAccountPayableReceivable");
                OnPropertyChanged("ChangePermitted");
                OnPropertyChanged("ChangePermitteOpacity");
                OnPropertyChanged("IsVisible");
            }
        }
        [Ignore]
        public Guid? FormPaymentId { get; set; }
        [Ignore]
        public FormPayment FormPayment { get; set; }
        [Ignore]
        public Client Client { get; set; }
        [Ignore]
        public Guid? AccountsReceivableReleaseOriginId { get; set; }
        [Ignore]
        public string ValueDetail => Value.FormatBRLNoSign();

        public string ValueDetailWithSign => Value.FormatBRLSign();

        [Ignore]
        public string ValueReceivedDetail => ValueReceived.FormatBRLNoSign();

        [Ignore]
        public decimal Balance { get; set; }
        /// <summary>
        /// A zero or negative balance shows as "0,00"; positive balances are formatted.
        /// </summary>
        [Ignore]
        public string BalanceDetail => Balance > decimal.Zero ? Balance.FormatBRLNoSign() : "0,00";
        [Ignore]
        public Color BalanceDetailColor => Balance > decimal.Zero ? ColorsApp.BellAlert : ColorsApp.PrimaryColorApp;
        /// <summary>
        /// Remaining amount as Value minus ValueReceived, so 150 - 50 formats as 100.
        /// </summary>
        [Ignore]
        public string ValueBalanceDetail => (Value - ValueReceived).FormatBRLNoSign();
        [Ignore]
        public string NumberDocument { get; set; }
        [Ignore]
        public string StatusAccountPayableReceivableDescrition { get; set; }
        [Ignore]
        public string StatusAccountPayableReceivableDescritionDetail => "Nº " + NumberDocument + " - " + StatusAccountPayableReceivableDescrition;
        [Ignore]
        public string DateScheduledReceivedDetail
        {
            get
            {
                if (!DateReceived.HasValue)
                {
                    return "Agendado para " + DateScheduled.FormatDatePtBR();
                }
                else
                {
                    return "Agendado para " + DateScheduled.FormatDatePtBR() + " e recebido em " + DateReceived.Value.FormatDatePtBR();
                }
            }
        }
        /// <summary>
        /// Only the waiting status gets the alert color; every other status uses the primary color.
        /// </summary>
        [Ignore]
        public Color DateScheduledReceivedDetailColor => StatusAccountPayableReceivable == EStatusAccountPayableReceivable.WaitingPayReceive ? ColorsApp.BellAlert : ColorsApp.PrimaryColorApp;
        /// <summary>
        /// Same status-to-color map as the account summary, except that Deleted has no case here
        /// and falls to the primary color.
        /// </summary>
        [Ignore]
        public Color CircleStatus
        {
            get
            {
                switch (StatusAccountPayableReceivable)
                {
                    case EStatusAccountPayableReceivable.Paid:
                        return ColorsApp.PrimaryColorApp;
                    case EStatusAccountPayableReceivable.PaidWithAdictionls:
                        return ColorsApp.PrimaryColorApp;
                    case EStatusAccountPayableReceivable.WaitingPayReceive:
                        return ColorsApp.BellAlert;
                    case EStatusAccountPayableReceivable.Cancel:
                        return ColorsApp.Error;
                    case EStatusAccountPayableReceivable.Partial:
                        return ColorsApp.PrimaryColorApp;
                    case EStatusAccountPayableReceivable.ErrorUnknown:
                        return ColorsApp.Error;
                    default:
                        return ColorsApp.PrimaryColorApp;
                }
            }
        }
        [Ignore]
        public string DateScheduledDetail => DateScheduled.FormatDatePtBR();
        /// <summary>
        /// Editable only while waiting for receipt. The getter recomputes this from status on each
        /// read, so a value given to the setter is replaced at the next read.
        /// </summary>
        [Ignore]
        public bool ChangePermitted { get { _changePermitted = StatusAccountPayableReceivable == EStatusAccountPayableReceivable.WaitingPayReceive; return _changePermitted; } set { _changePermitted = value; } }
        /// <summary>
        /// Non-editable installments render at half opacity and editable ones at full.
        /// </summary>
        [Ignore]
        public float ChangePermitteOpacity => !ChangePermitted ? 0.5f : 1.0f;
        [Ignore]
        public string LabelTypeView => "Lançamento já baixado. Não pode ser alterado.";

        private bool _changePermitted;

        //Itens para POUP Baixar
        [Ignore]
        public DateTime DateSale { get; set; }
        [Ignore]
        public decimal ValueFinalSaleWithDiscount { get; set; }
        [Ignore]
        public string Salesman { get; set; }
        [Ignore]
        public string SalesmanDetail => "Vendedor: " + Salesman;
        [Ignore]
        public string DateSaleDetail => "Lançamento em " + DateSale.FormatDatePtBR() + " valor " + ValueFinalSaleWithDiscount.FormatBRLSign();
        [Ignore]
        public string ValueFinalSaleWithDiscountDestail => "Valor da venda " + ValueFinalSaleWithDiscount.FormatBRLNoSign();

        /// <summary>
        /// Each new instance gets a fresh Guid, so an installment has a key before it is inserted.
        /// Rows loaded from the table overwrite it with the stored key.
        /// </summary>
        [PrimaryKey]
        public Guid AccountsReceivableReleaseId { get; set; } = Guid.NewGuid();
        /// <summary>
        /// Uses the same waiting-status test as ChangePermitted; the status setter notifies this
        /// name.
        /// </summary>
        [Ignore]
        private bool IsVisible => StatusAccountPayableReceivable == EStatusAccountPayableReceivable.WaitingPayReceive;
        #endregion

    }
}
