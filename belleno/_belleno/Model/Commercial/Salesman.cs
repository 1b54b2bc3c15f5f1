using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using SQLite;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Commercial
{
    /// <summary>
    /// A user of the company as the salesman list and the user administration see it. Users are
    /// told apart by ApplicationUserId; active users have IsActive (not Active).
    /// </summary>
    [Table("Salesman")]
    public class Salesman : BaseModel
    {
        #region Properties
        [PrimaryKey]
        public Guid SalesmanId { get; set; } = Guid.NewGuid();
        public Guid ApplicationUserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string NickName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public EProfile Profile { get; set; }
        public bool IsActive { get; set; }
        public bool IsSalesman { get; set; }

        // Permissions
        public bool AllowSendFiscalInvoice { get; set; }
        public bool AllowGenereateBankSlip { get; set; }
        public bool AllowAlterSaleAfterSended { get; set; }
        public bool AllowReceiveAccountsReceivable { get; set; }
        public bool AllowAccountsReceivable { get; set; }
        public bool AllowEditAccountReleaseReceivable { get; set; }
        public bool AllowManualPaidBankSlip { get; set; }
        public bool AllowCancelBankSlip { get; set; }
        public bool AllowDeleteSale { get; set; }
        public bool AllowScheduled { get; set; }
        public bool AllowDiscountSale { get; set; }
        public bool AllowNFSe { get; set; }

        /// <summary>
        /// Own NF-e numbering of the user; null when the user follows the company sequence.
        /// </summary>
        public int? FiscalInvoiceSequence { get; set; }
        public string FiscalInvoiceSerie { get; set; }
        #endregion

        #region ViewModel
        [Ignore]
        public bool HasFiscalInvoiceSequenceSerie => FiscalInvoiceSequence.HasValue || !string.IsNullOrEmpty(FiscalInvoiceSerie);
        [Ignore]
        public string SalesmanName => $"{FirstName} {LastName}".Trim();
        [Ignore]
        public string ProfileDescription => Profile.GetEnumDescription();
        [Ignore]
        public Color IsActiveColorRegister => IsActive ? ColorsApp.PrimaryColorApp : ColorsApp.Inactive;
        #endregion
    }
}
