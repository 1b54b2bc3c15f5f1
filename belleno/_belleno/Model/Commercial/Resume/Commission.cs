/*
 * Holds one commission report row: the settable properties carry the figures loaded for a
 * salesman, a sale or a product, and the read-only Detail properties turn them into display text
 * through the shared formatting helpers, so no formatted value is stored.
 */
using _belleno.Common;
using System;

namespace _belleno.Model.Commercial.Resume
{
    /// <summary>
    /// A row of the commission report: per salesman (totals), per sale or per product sold.
    /// </summary>
    public class Commission
    {
        public Guid ApplicationUserId { get; set; }
        public string Salesman { get; set; }
        public Guid SaleId { get; set; }
        public string Client { get; set; }
        public string Document { get; set; }
        public DateTime CreatedAt { get; set; }
        public string Product { get; set; }
        public decimal QuantityProducts { get; set; }
        public int QuantitySales { get; set; }
        public decimal ValueSales { get; set; }
        public decimal ValueFinalSaleWithDiscount { get; set; }
        public decimal ValueCommission { get; set; }

        /// <summary>
        /// A null or empty document shows as an empty string, so FormatDocument is only called on a
        /// value that has text.
        /// </summary>
        public string DocumentDetail => string.IsNullOrEmpty(Document) ? "" : Document.FormatDocument();
        public string CreatedAtDetail => CreatedAt.FormatDatePtBR();
        /// <summary>
        /// Money is shown without the currency sign, as in the other money Details.
        /// </summary>
        public string ValueSalesDetail => ValueSales.FormatBRLNoSign();
        public string ValueFinalSaleWithDiscountDetail => ValueFinalSaleWithDiscount.FormatBRLNoSign();
        public string ValueCommissionDetail => ValueCommission.FormatBRLNoSign();
        /// <summary>
        /// Commission over the sales, in percent.
        /// </summary>
        public string AverageCommissionDetail => (ValueSales > 0 ? ValueCommission / ValueSales * 100 : 0).FormatPercentagemSign();
    }
}
