/*
 * Links a sale to its payment condition by the two ids, as one row of the SalePaymentCondition
 * table.
 */
using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Commercial
{
    /// <summary>
    /// Payment condition of a sale.
    /// </summary>
    [Table("SalePaymentCondition")]
    public class SalePaymentCondition : BaseModel
    {
        /// <summary>
        /// Each new link gets a fresh id.
        /// </summary>
        [PrimaryKey]
        public Guid SalePaymentConditionId { get; set; } = Guid.NewGuid();
        public Guid SaleId { get; set; }
        public Guid PaymentConditionId { get; set; }
    }
}
