using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Financial
{
    /// <summary>
    /// The company's bank account that issues the bank slips (agreement data of the bank).
    /// </summary>
    [Table("AccountBank")]
    public class AccountBank : BaseModel
    {
        [PrimaryKey]
        public Guid AccountBankId { get; set; } = Guid.NewGuid();
        /// <summary>
        /// Name of the bank.
        /// </summary>
        public string Bank { get; set; }
        /// <summary>
        /// Bank number as text, as in EBanco's descriptions ("748"), with its check digit apart.
        /// </summary>
        public string CodeBank { get; set; }
        public string CodeBankDigit { get; set; }
        public string NumberAgency { get; set; }
        public string DvAgency { get; set; }
        public string Account { get; set; }
        public string DvAccount { get; set; }
        /// <summary>
        /// Beneficiary (assignor) code given by the bank, and its check digit.
        /// </summary>
        public string NumberAssignor { get; set; }
        public string DvAssignor { get; set; }
        public string Modality { get; set; }
        /// <summary>
        /// Kind of document (espécie) printed on the slip.
        /// </summary>
        public string Kind { get; set; }
        public string TypeWallet { get; set; }
    }
}
