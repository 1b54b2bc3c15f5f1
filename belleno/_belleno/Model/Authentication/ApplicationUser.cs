using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Administration;
using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Authentication
{
    /// <summary>
    /// The signed-in user (a single row on the device), with the access token and the
    /// permissions the screens check.
    /// </summary>
    [Table("ApplicationUser")]
    public class ApplicationUser : BaseModel
    {
        #region Properties
        [PrimaryKey]
        public Guid ApplicationUserId { get; set; }
        public string AccessToken { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Login { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Picture of the user shown on the main page.
        /// </summary>
        public string ImageUser { get; set; }
        public EProfile Profile { get; set; }
        public bool IsActive { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsSalesman { get; set; }

        // Permissions
        public bool AllowAccountsReceivable { get; set; }
        public bool AllowReceiveAccountsReceivable { get; set; }
        public bool AllowEditAccountReleaseReceivable { get; set; }
        public bool AllowAlterSaleAfterSended { get; set; }
        public bool AllowDeleteSale { get; set; }
        public bool AllowCancelBankSlip { get; set; }
        public bool AllowManualPaidBankSlip { get; set; }
        public bool AllowScheduled { get; set; }

        /// <summary>
        /// Own numbering of the user's bank slips and NF-e; null when the company sequence applies.
        /// </summary>
        public int? BankSlipSequence { get; set; }
        public int? FiscalInvoiceSequence { get; set; }
        public string FiscalInvoiceSerieDefault { get; set; }
        #endregion

        #region ViewModel
        /// <summary>
        /// Filled from the Company row when the user is loaded.
        /// </summary>
        [Ignore]
        public Company Company { get; set; }
        [Ignore]
        public string OldPassword { get; set; }
        [Ignore]
        public string NewPassword { get; set; }
        [Ignore]
        public string ConfirmPassword { get; set; }
        [Ignore]
        public string NameDetail => FullName;
        [Ignore]
        public string SalesmanName => FullName;
        [Ignore]
        public string ProfileName => Profile.GetEnumDescription();
        [Ignore]
        public string CreatedAtDetail => CreatedAt.FormatDatePtBR();
        #endregion
    }
}
