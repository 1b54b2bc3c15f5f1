/*
 * Stores one row of bank-slip reminder settings for e-mail and SMS. For each channel there are
 * flags for before the due date, on it, and a first and second point after it, plus a thanks
 * message on payment. The before-due and after-due flags each sit next to an int day count. The
 * two texts at the end are read from the session company and are not stored.
 */
using System;
using _belleno.Common;
using SQLite;
using _belleno.Model.Global;
using Xamarin.Forms;

namespace _belleno.Model.Financial
{
    [Table("BankSlipDefaultPaymentNotification")]
    public class BankSlipDefaultPaymentNotification : BaseModel
    {
        [PrimaryKey]
        public Guid BankSlipDefaultPaymentNotificationId { get; set; } = Guid.NewGuid();
        public bool SendMailPaymentThanks { get; set; }
        public bool SendMailBeforeDueDate { get; set; }
        public int SendMailBeforeDueDateDays { get; set; }
        public bool SendMailFirstAfterDueDate { get; set; }
        public int SendMailFirstAfterDueDateDays { get; set; }
        public bool SendMailSecondAfterDueDate { get; set; }
        public int SendMailSecondAfterDueDateDays { get; set; }
        public bool SendSMSBeforeDueDate { get; set; }
        public int SendSMSBeforeDueDateDays { get; set; }
        public bool SendSMSFirstAfterDueDate { get; set; }
        public int SendSMSFirstAfterDueDateDays { get; set; }
        public bool SendSMSSecondAfterDueDate { get; set; }
        public int SendSMSSecondAfterDueDateDays { get; set; }
        public bool SendMailTodayDueDate { get; set; }
        public bool SendSMSTodayDueDate { get; set; }
        public bool SendSMSPaymentThanks { get; set; }

        /// <summary>
        /// [Ignore] keeps this out of the table. Each read goes to Session.Company, so it shows
        /// whichever company is in session at that moment and needs one to be set.
        /// </summary>
        [Ignore]
        public string TaxPaymentNotificationEmailDetail
        {
            get
            {
                
                return Session.Company.TaxPaymentNotificationEmailDetail;
            }
        }
        [Ignore]
        public string TaxPaymentNotificationSMSDetail
        {
            get
            {

                return Session.Company.TaxPaymentNotificationSMSDetail;
            }
        }
    }
}
