/*
 * Holds card details as plain properties with no validation or masking.
 */
namespace _belleno.Model.Administration.Resume
{
    public class CreditCardView
    {
        public string CreditCardCvv { get; set; }
        public string CreditCardHolderName { get; set; }
        public string CreditCardNumber { get; set; }
        /// <summary>
        /// Nullable, so an unset month or year is distinct from zero.
        /// </summary>
        public int? CreditCardMonthExpiration { get; set; }
        public int? CreditCardYearExpiration { get; set; }
        public string Brand { get; set; }
        public string Document { get; set; }
    }
}
