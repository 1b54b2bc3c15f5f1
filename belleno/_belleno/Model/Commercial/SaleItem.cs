using _belleno.Common;
using _belleno.Model.Global;
using SQLite;
using System;

namespace _belleno.Model.Commercial
{
    /// <summary>
    /// One line of a sale. PriceSoldWithDiscount is the line total (quantity times price, less the
    /// line discount).
    /// </summary>
    [Table("SaleItem")]
    public class SaleItem : BaseModel
    {
        #region Properties
        [PrimaryKey]
        public Guid SaleItemId { get; set; } = Guid.NewGuid();
        public Guid SaleId { get; set; }
        public Guid ProductId { get; set; }
        public decimal PriceSold { get; set; }
        public decimal PriceSoldWithDiscount { get; set; }
        public decimal Quantity { get; set; }
        /// <summary>
        /// Quantity when the sale was opened, to give back to the stock on change.
        /// </summary>
        public decimal QuantityOrigin { get; set; }
        public decimal PercentDiscount { get; set; }
        public bool IsPercentDiscount { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal PercentPaymentCommission { get; set; }
        public string Observation { get; set; }
        public bool IsDeleted { get; set; }
        public decimal ValueBaseICMS { get; set; }
        public decimal ValueICMS { get; set; }
        #endregion

        #region ViewModel
        [Ignore]
        public Product Product { get; set; } = new Product();
        /// <summary>
        /// Text of the printed line (name and unit).
        /// </summary>
        [Ignore]
        public string ProductPrint { get; set; }
        [Ignore]
        public string ItemSaleDetail => $"Vl venda: {PriceSold.FormatBRLNoSign()} x Qtde: {Quantity} - Desc. {(IsPercentDiscount ? PercentDiscount.FormatPercentagemNoSign() : PercentDiscount.FormatBRLSign())} = {PriceSoldWithDiscount.FormatBRLNoSign()}";
        #endregion
    }
}
