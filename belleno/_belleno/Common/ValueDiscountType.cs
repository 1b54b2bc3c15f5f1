namespace _belleno.Common
{
    /// <summary>
    /// Values of the two discount radio buttons of PopUpProduct: in reais or in percent.
    /// </summary>
    public static class ValueDiscountType
    {
        public const string Real_Discount_Type = "Real";
        public const string Percent_Discount_Type = "Percent";
    }
}
