/*
 * Summarizes bank-slip money for transfer. It holds amounts already transferred, waiting,
 * available to transfer and the tax, along with the receiving account owner and one slip's dates,
 * values and our number. It has no table attribute. Each amount or date has a Detail property that
 * formats it on every read.
 */
using _belleno.Common;
using System;
using System.Collections.Generic;

namespace _belleno.Model.Financial.Resume
{
    public class BalanceBankSlipResume
    {
        public decimal TransfersPaid { get; set; }
        public string TransfersPaidDetail { get { return TransfersPaid.FormatBRLSign(); } }
        public decimal BankSlipToTransfer { get; set; }
        public string BankSlipToTransferDetail { get { return BankSlipToTransfer.FormatBRLSign(); } }
        public decimal Tax { get; set; }
        public string TaxDetail { get { return Tax.FormatBRLSign(); } }
        /// <summary>
        /// Has no initializer, so it stays null until assigned, while Errors starts as an empty
        /// list.
        /// </summary>
        public List<Transfer> Transfers { get; set; }
        public List<string> Errors { get; set; } = new List<string>();
        /// <summary>
        /// The balance is BankSlipToTransfer minus Tax. For example, 100 to transfer with 3.50 tax
        /// shows 96.50 in BRL.
        /// </summary>
        public string BalanceToTransferDetail { get { return (BankSlipToTransfer - Tax).FormatBRLSign(); ; } }
        public int BankSlipCount { get; set; }
        public decimal BankSlipToTransferWainting { get; set; }
        public string BankSlipToTransferWaintingDetail { get { return BankSlipToTransferWainting.FormatBRLSign(); ; } }
        /// <summary>
        /// True only when there is a positive amount to transfer and transfers are enabled.
        /// </summary>
        public bool HasToTransfer { get { return (BankSlipToTransfer >0 &&  IsEnableTransfer); } }
        /// <summary>
        /// Uses the same test as HasToTransfer, giving 1 when it passes and 0.5 otherwise. For
        /// example, an amount of 0 gives 0.5 even when transfers are enabled.
        /// </summary>
        public double HasToTransferOpacity { get { return (BankSlipToTransfer > 0 && IsEnableTransfer) ? 1 : 0.5; } }
        public bool IsEnableTransfer { get; set; }
        public string Bank { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountOwner { get; set; }
        public string bankAccountOwnerDocument { get; set; }
        public string Name { get; set; }
        public string NameFantasy { get; set; }
        public DateTime DueDate { get; set; }
        public string DueDateDetail { get { return DueDate.FormatDatePtBR(); } }
        public DateTime DatePayment { get; set; }
        public string DatePaymentDetail { get { return DatePayment.FormatDatePtBR(); } }
        public decimal ValuePaid { get; set; }
        public string ValuePaidDetail { get { return ValuePaid.FormatBRLNoSign(); } }
        public decimal ValueReceive { get; set; }
        public string ValueReceiveDetail { get { return ValueReceive.FormatBRLNoSign(); } }
        public string OurNumber { get; set; }
        public bool IsSuccess { get; set; }
        public AccountBankOwnerBankSlip AccountOwnerDefault { get; set; }
        public Guid AccountBankOwnerBankSlipId { get; set; }
        public string RequestBalanceBankSlipMessage { get; set; }
    }
}
