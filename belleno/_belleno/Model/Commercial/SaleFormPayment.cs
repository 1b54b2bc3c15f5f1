using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Commercial
{
    /// <summary>
    /// Form of payment of a sale, with the PIX key when paid by PIX.
    /// </summary>
    [Table("SaleFormPayment")]
    public class SaleFormPayment : BaseModel
    {
        [PrimaryKey]
        public Guid SaleFormPaymentId { get; set; } = Guid.NewGuid();
        public Guid SaleId { get; set; }
        public Guid FormPaymentId { get; set; }
        public Guid? KeyPIXId { get; set; }
    }
}
