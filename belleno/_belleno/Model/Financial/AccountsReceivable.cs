/*
 * Holds one receivable account for a client as a display-ready model. Callers set the stored
 * amounts, dates and status, and read-only properties turn them into Brazilian-formatted text and
 * status colors for binding. Its installments sit in a list of AccountsReceivableRelease. A second
 * group of properties carries sale and salesman details for a popup. The derived properties raise
 * no change notifications of their own.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Global;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace _belleno.Model.Financial
{
    public class AccountsReceivable : BaseModel
    {
        #region Properties

        public Guid AccountsReceivableId { get; set; }
        public Client Client { get; set; }
        public decimal Value { get; set; }
        public decimal ValueReceived { get; set; }
        public decimal Balance { get; set; }
        public DateTime DateScheduled { get; set; }
        public DateTime? DateReceived { get; set; }
        public List<AccountsReceivableRelease> AccountsReceivableRelease { get; set; }
        public EStatusAccountPayableReceivable StatusAccountPayableReceivable { get; set; }
        public string StatusAccountPayableReceivableDescrition { get; set; }
        public string StatusAccountPayableReceivableDescritionDetail => "Nº " + NumberDocument + " - " + StatusAccountPayableReceivableDescrition;
        public string NumberDocument { get; set; }

        /// <summary>
        /// Maps status to the dot color. Settled and partial statuses use the primary color,
        /// waiting uses the alert color, and cancelled, deleted and unknown use the error color.
        /// Any other value falls back to primary.
        /// </summary>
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
                    case EStatusAccountPayableReceivable.Deleted:
                        return ColorsApp.Error;
                    case EStatusAccountPayableReceivable.ErrorUnknown:
                        return ColorsApp.Error;
                    default:
                        return ColorsApp.PrimaryColorApp;
                }
            }
        }

        /// <summary>
        /// A positive balance is highlighted with the alert color, while a zero or negative balance
        /// uses the header label color.
        /// </summary>
        public Color BalanceDetailColor => Balance > decimal.Zero ? ColorsApp.BellAlert : ColorsApp.LabelHeaderFlow;

        /// <summary>
        /// Builds the schedule line and adds the received date only once DateReceived is set,
        /// giving "Agendado para &lt;scheduled&gt; e recebido em &lt;received&gt;".
        /// </summary>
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
        /// Shows "-" while nothing has been received.
        /// </summary>
        public string ReceivedDetail
        {
            get
            {
                if (!DateReceived.HasValue)
                {
                    return "-";
                }
                else
                {
                    return DateReceived.FormatDatePtBR();
                }
            }
        }

        /// <summary>
        /// Zero or negative balances print as the literal "0,00" instead of being formatted, so a
        /// balance of -5 shows "0,00".
        /// </summary>
        public string BalanceDetail => Balance > decimal.Zero ? Balance.FormatBRLNoSign() : "0,00";
        public string DateScheduledDetail => DateScheduled.FormatDatePtBR();
        public string ValueDetail => Value.FormatBRLNoSign();
        public string ValueReceivedDetail => ValueReceived.FormatBRLNoSign();
        /// <summary>
        /// The outstanding amount is Value minus ValueReceived, so 100 - 40 formats as 60. It is
        /// computed here rather than read from Balance.
        /// </summary>
        public string ValueToReceiveDetail => (Value - ValueReceived).FormatBRLNoSign();
        /// <summary>
        /// Same difference as ValueToReceiveDetail, kept as a number. It goes negative if more than
        /// Value has been received.
        /// </summary>
        public decimal ValueToReceivel => (Value - ValueReceived);

        //Itens para PopUP
        public DateTime DateSale { get; set; }
        /// <summary>
        /// Sale total after discount, shown with a currency sign by DateSaleDetail and without one
        /// by ValueFinalSaleWithDiscountDestail.
        /// </summary>
        public decimal ValueFinalSaleWithDiscount { get; set; }
        public string Salesman { get; set; }
        public string SalesmanDetail => "Vendedor: " + Salesman;
        public string DateSaleDetail => "Venda realizada em " + DateSale.FormatDatePtBR() + " Valor " + ValueFinalSaleWithDiscount.FormatBRLSign();
        public string ValueFinalSaleWithDiscountDestail => "Valor da venda " + ValueFinalSaleWithDiscount.FormatBRLNoSign();
        public Guid? AccountsReceivableReleaseOriginId { get; set; }
        public Guid AccountsReceivableReleaseId { get; set; }


        #endregion

    }
}
