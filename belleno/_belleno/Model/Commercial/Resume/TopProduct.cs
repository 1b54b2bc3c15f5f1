using _belleno.Common;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Commercial.Resume
{
    /// <summary>
    /// A row of the product reports (products, top sold, least sold, not sold).
    /// </summary>
    public class TopProduct
    {
        public int RowNumber { get; set; }
        public Guid ProductId { get; set; }
        public string Name { get; set; }
        public string Product { get; set; }
        public string Category { get; set; }
        public string Brand { get; set; }
        public bool IsFractioned { get; set; }
        public decimal Quantity { get; set; }
        public decimal QuantityStock { get; set; }
        /// <summary>
        /// Quantity sold in the period.
        /// </summary>
        public decimal QuantityItem { get; set; }
        public decimal PriceSold { get; set; }
        public decimal PurchasePrice { get; set; }
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// Taxation of the product (NCM), as the server words it.
        /// </summary>
        public string Tributed { get; set; }

        public string QuantityItemDetail => IsFractioned ? QuantityItem.ToString() : QuantityItem.ToInt().ToString();
        public string CreatedAtDetail => CreatedAt.FormatDatePtBR();
        public string PriceSoldDetail => PriceSold.FormatBRLNoSign();
        public string PurchasePriceDetail => PurchasePrice.FormatBRLNoSign();
        public Color ColorStockNegative => QuantityStock <= 0 ? ColorsApp.Inactive : ColorsApp.PrimaryColorApp;
        public string IconStockNegative => QuantityStock <= 0 ? "\uE313" : "\uE316";
    }
}
