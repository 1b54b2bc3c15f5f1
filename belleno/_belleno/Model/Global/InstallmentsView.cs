using _belleno.Common;
using Xamarin.Forms;

namespace _belleno.Model.Global
{
    /// <summary>
    /// Picker row for the number of installments. The current row is drawn bold in the primary colour.
    /// </summary>
    public class InstallmentsView
    {
        public int Installments { get; set; }
        /// <summary>
        /// 0 is a cash sale, 1 a single installment, otherwise the count, as PaymentCondition shows it.
        /// </summary>
        public string Description => Installments == 0 ? "A vista" : Installments == 1 ? "Uma parcela" : Installments + " parcelas";
        public bool IsCurrent { get; set; }
        public string FontIsActive => !IsCurrent ? "Oxygen-Regular" : "Oxygen-Bold";
        public Color IsActiveColor => !IsCurrent ? Color.Gray : ColorsApp.PrimaryColorApp;
    }
}
