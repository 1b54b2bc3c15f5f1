using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Financial
{
    /// <summary>
    /// An account of the company that receives the money of the paid loose bank slips, by bank
    /// transfer or PIX.
    /// </summary>
    public class AccountBankOwnerBankSlip : BaseModel
    {
        public Guid AccountBankOwnerBankSlipId { get; set; } = Guid.NewGuid();
        /// <summary>
        /// Holder of the account.
        /// </summary>
        public string Name { get; set; }
        public string NameDetail { get; set; }
        public string Document { get; set; }
        public Guid? BankId { get; set; }
        public string Bank { get; set; }
        public string NumberAgency { get; set; }
        public string DvAgency { get; set; }
        public string Account { get; set; }
        public string DvAccount { get; set; }
        public ETypeKeyPIX TypeKeyPIX { get; set; } = ETypeKeyPIX.Without;
        public string KeyPix { get; set; }
        /// <summary>
        /// Account used when a transfer names none.
        /// </summary>
        public bool IsDefault { get; set; }

        public Color ColorActive => Active ? ColorsApp.PrimaryColorApp : ColorsApp.Inactive;
        public string DocumentDetail => "CPF/CNPJ: " + (string.IsNullOrEmpty(Document) ? "" : Document.FormatDocument());
        public string AccountDetail => $"{Bank} Ag. {NumberAgency}-{DvAgency} C/C {Account}-{DvAccount}";
        public string KeyPixDetail => TypeKeyPIX == ETypeKeyPIX.Without ? TypeKeyPIX.GetEnumDescription() : $"{TypeKeyPIX.GetEnumDescription()}: {KeyPix}";
    }
}
