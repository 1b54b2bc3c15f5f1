using _belleno.Common;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Commercial.Resume
{
    /// <summary>
    /// A row of the gross profit reports: a sale or a product sold, with its cost and margin.
    /// </summary>
    public class TopProfitMargin
    {
        public int RowNumber { get; set; }
        public Guid SaleId { get; set; }
        public string Client { get; set; }
        public string Salesman { get; set; }
        public string FormPayment { get; set; }
        public string Product { get; set; }
        public DateTime CreatedAt { get; set; }
        public decimal PriceSold { get; set; }
        public decimal Cost { get; set; }
        public decimal ValueFinalSaleWithDiscount { get; set; }
        public decimal ValueTaxDelivery { get; set; }
        /// <summary>
        /// Discount given on the whole sale.
        /// </summary>
        public decimal PercentDiscountSale { get; set; }
        public decimal ProfitMarginValue { get; set; }
        public decimal ProfitMarginPercentage { get; set; }

        private Color? _ColorProfit;
        /// <summary>
        /// Green for profit, red for loss, grey for none, unless a list sets its own.
        /// </summary>
        public Color ColorProfit
        {
            get => _ColorProfit ?? (ProfitMarginValue == 0 ? Color.FromHex("#8B8E91") : ProfitMarginValue > 0 ? Color.FromHex("#009E72") : Color.FromHex("#FF3730"));
            set => _ColorProfit = value;
        }

        public string CreatedAtDetail => CreatedAt.FormatDatePtBR();
        public string PriceSoldDetail => PriceSold.FormatBRLNoSign();
        public string CostDetail => Cost.FormatBRLNoSign();
        public string ValueFinalSaleDetail => ValueFinalSaleWithDiscount.FormatBRLNoSign();
        public string PercentDiscountSaleDetail => PercentDiscountSale.FormatBRLNoSign();
        public string ProfitMarginValueDetail => ProfitMarginValue.FormatBRLNoSign();
        public string ProfitMarginValueDetailSign => ProfitMarginValue.FormatBRLSign();
        /// <summary>
        /// Without the sign: the screens put the "%" beside it.
        /// </summary>
        public string ProfitMarginPercentageDetail => ProfitMarginPercentage.FormatBRLNoSign();
    }
}
