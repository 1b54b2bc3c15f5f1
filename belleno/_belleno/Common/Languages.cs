/*
 * Holds the fixed Portuguese texts of the expense report as constants: the intro line, the
 * empty-result message, both column headers and the footnote about which expenses are counted.
 */
namespace _belleno.Common
{
    /// <summary>
    /// Texts of the expense report (ReportExpense).
    /// </summary>
    public static class Languages
    {
        public const string AccordingConsidered = "Despesas lançadas no período considerado, agrupadas por tipo de despesa.";
        public const string NoResultsFound = "Nenhum resultado encontrado";
        public const string ReportHeader1Expense = "Tipo de despesa";
        public const string ReportHeader2Expense = "Valor (R$)";
        public const string ReportExpenseDisclaimerText = "Os valores consideram somente as despesas lançadas no aplicativo.";
    }
}
