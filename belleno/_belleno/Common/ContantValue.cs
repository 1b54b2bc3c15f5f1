namespace _belleno.Common
{
    /// <summary>
    /// Texts of the product popup of a sale (PopUpProduct). The _KHMER names hold the second line
    /// of a label, in Portuguese like the rest of the app.
    /// </summary>
    public static class ContantValue
    {
        public const string Title_Edit_Quantity = "Editar quantidade";
        public const string LABEL_QUANTITY = "Qtde";
        public const string LABEL_PRICE = "Preço";
        public const string LABEL_USD = "R$";
        public const string LABEL_PERCENT = "%";
        public const string LABEL_DISCOUNT_KHMER = "Desconto";
        public const string UNIT_PER_MONTH = "Unidade";
        public const string UNIT_PER_MONTH_KHMER = "por mês";
        public const string pay_by_credit_card_or_loose_type = "Pagamento com cartão de crédito ou avulso";
    }
}
