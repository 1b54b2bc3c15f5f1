using _belleno.Model.Global;
using SQLite;
using System;
using System.Collections.Generic;

namespace _belleno.Model.Fiscal
{
    /// <summary>
    /// Taxes of the products of one NCM for the NF-e. The ICMS rate of each state is kept in
    /// TributeNCMState and shown in the property Aliquot{state code} (e.g. Aliquot35 for SAO PAULO),
    /// which the repository and the edit screen reach by name.
    /// </summary>
    [Table("TributeNCM")]
    public class TributeNCM : BaseModel
    {
        #region Properties
        [PrimaryKey]
        public Guid TributeNCMId { get; set; } = Guid.NewGuid();
        public string NCM { get; set; }
        public string Description { get; set; }
        public string CSTICMS { get; set; }
        public string CSTPISCOFINS { get; set; }
        public string CSTIPI { get; set; }
        public decimal AliquotPIS { get; set; }
        public decimal AliquotCofins { get; set; }
        /// <summary>
        /// NF-e ICMS fields: base modes, base reductions, margin (MVA), ST rate, SN credit,
        /// deferral and the operation value; and the IPI exception and framing codes.
        /// </summary>
        public string modBC { get; set; }
        public string modBCST { get; set; }
        public decimal pRedBC { get; set; }
        public decimal pRedBCST { get; set; }
        public decimal pMVAST { get; set; }
        public decimal pICMSST { get; set; }
        public decimal pCredSN { get; set; }
        public decimal pDif { get; set; }
        public decimal vICMSOp { get; set; }
        public string ExtIPI { get; set; }
        public string IPIcEnq { get; set; }
        #endregion

        #region ViewModel
        [Ignore]
        public List<TributeNCMState> TributeNCMState { get; set; } = new List<TributeNCMState>();

        // ICMS rate per state code
        [Ignore]
        public decimal Aliquot11 { get; set; }
        [Ignore]
        public decimal Aliquot12 { get; set; }
        [Ignore]
        public decimal Aliquot13 { get; set; }
        [Ignore]
        public decimal Aliquot14 { get; set; }
        [Ignore]
        public decimal Aliquot15 { get; set; }
        [Ignore]
        public decimal Aliquot16 { get; set; }
        [Ignore]
        public decimal Aliquot17 { get; set; }
        [Ignore]
        public decimal Aliquot21 { get; set; }
        [Ignore]
        public decimal Aliquot22 { get; set; }
        [Ignore]
        public decimal Aliquot23 { get; set; }
        [Ignore]
        public decimal Aliquot24 { get; set; }
        [Ignore]
        public decimal Aliquot25 { get; set; }
        [Ignore]
        public decimal Aliquot26 { get; set; }
        [Ignore]
        public decimal Aliquot27 { get; set; }
        [Ignore]
        public decimal Aliquot28 { get; set; }
        [Ignore]
        public decimal Aliquot29 { get; set; }
        [Ignore]
        public decimal Aliquot31 { get; set; }
        [Ignore]
        public decimal Aliquot32 { get; set; }
        [Ignore]
        public decimal Aliquot33 { get; set; }
        [Ignore]
        public decimal Aliquot35 { get; set; }
        [Ignore]
        public decimal Aliquot41 { get; set; }
        [Ignore]
        public decimal Aliquot42 { get; set; }
        [Ignore]
        public decimal Aliquot43 { get; set; }
        [Ignore]
        public decimal Aliquot50 { get; set; }
        [Ignore]
        public decimal Aliquot51 { get; set; }
        [Ignore]
        public decimal Aliquot52 { get; set; }
        [Ignore]
        public decimal Aliquot53 { get; set; }
        #endregion
    }
}
