/*
 * Gathers one client's contact data and total pending value with their receivables in three lists
 * (paid, pending, next) and their bank slips. Read-only Detail properties format the value,
 * document and phone numbers through extension methods on every read.
 */
using _belleno.Common;
using _belleno.Model.Financial.Resume;
using _belleno.Model.Global;
using System;
using System.Collections.Generic;

namespace _belleno.Model.Financial
{
    public class CleintAccountsReceivablePendency : BaseModel
    {
        public Guid ClientId { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public string CellPhone { get; set; }
        public string Document { get; set; }
        public decimal PendencyValue { get; set; }
        public string PendencyValueDetail { get { return PendencyValue.FormatBRLSign(); } }
        public string DocumentFormatted { get { return Document.FormatDocument(); } }
        public string PhoneNumberDetail { get { return PhoneNumber.FormatPhoneNumber(); } }
        public string CellPhoneDetail { get { return CellPhone.FormatPhoneNumber(); } }
        /// <summary>
        /// The collections start as empty lists, so a new instance yields no items instead of null
        /// until they are replaced.
        /// </summary>
        public IEnumerable<AccountsReceivable> AccountsReceivablePaid { get; set; } = new List<AccountsReceivable>();
        public IEnumerable<AccountsReceivable> AccountsReceivablePendency { get; set; } = new List<AccountsReceivable>();
        public IEnumerable<AccountsReceivable> AccountsReceivableNext { get; set; } = new List<AccountsReceivable>();
        public IEnumerable<BankSlipView> BankSlip { get; set; } = new List<BankSlipView>();
    }
}
