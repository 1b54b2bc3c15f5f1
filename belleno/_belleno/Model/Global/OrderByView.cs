/*
 * Each OrderByView instance builds fresh sort-choice lists, one per kind of list screen, whose
 * FilderOrder keys pick the property to sort by. IsOrdened and IsOrdenedAZ09 start false, so no
 * entry starts marked as selected.
 */
using System.Collections.Generic;

namespace _belleno.Model.Global
{
    /// <summary>
    /// Sort choices per list. Each list starts with the default entry (empty FilderOrder); the
    /// other keys are the property names of the listed model.
    /// </summary>
    public class OrderByView
    {
        public List<OrderBy> OrderBySaleHistory { get; set; } = new List<OrderBy>
        {
            new OrderBy { Field = "Padrão", FilderOrder = "" },
            new OrderBy { Field = "Cliente", FilderOrder = "ClientName" },
            new OrderBy { Field = "Data", FilderOrder = "CreatedAt" },
            new OrderBy { Field = "Valor", FilderOrder = "ValueFinalSale" },
        };
        /// <summary>
        /// The two product lists call ProductOrders separately, so each gets its own OrderBy
        /// objects, and marking a choice selected in one does not show in the other.
        /// </summary>
        public List<OrderBy> OrderByProductToSale { get; set; } = ProductOrders();
        public List<OrderBy> OrderByProduct { get; set; } = ProductOrders();
        /// <summary>
        /// Fiscal invoices sort by Client, not ClientName as sales and bank slips do, because each
        /// key must match the listed model's property name.
        /// </summary>
        public List<OrderBy> OrderByFiscalInvoice { get; set; } = new List<OrderBy>
        {
            new OrderBy { Field = "Padrão", FilderOrder = "" },
            new OrderBy { Field = "Número", FilderOrder = "Number" },
            new OrderBy { Field = "Data", FilderOrder = "CreatedAt" },
            new OrderBy { Field = "Cliente", FilderOrder = "Client" },
        };
        public List<OrderBy> OrderByBankSlip { get; set; } = new List<OrderBy>
        {
            new OrderBy { Field = "Padrão", FilderOrder = "" },
            new OrderBy { Field = "Vencimento", FilderOrder = "DueDate" },
            new OrderBy { Field = "Cliente", FilderOrder = "ClientName" },
            new OrderBy { Field = "Valor", FilderOrder = "Value" },
        };
        public List<OrderBy> OrderByDefault { get; set; } = new List<OrderBy>
        {
            new OrderBy { Field = "Padrão", FilderOrder = "" },
            new OrderBy { Field = "Nome", FilderOrder = "Name" },
            new OrderBy { Field = "Data de cadastro", FilderOrder = "CreatedAt" },
        };

        /// <summary>
        /// A method rather than a shared static list, so every call returns new OrderBy instances
        /// whose selection flags start cleared.
        /// </summary>
        private static List<OrderBy> ProductOrders()
        {
            return new List<OrderBy>
            {
                new OrderBy { Field = "Padrão", FilderOrder = "" },
                new OrderBy { Field = "Nome", FilderOrder = "Name" },
                new OrderBy { Field = "Data de cadastro", FilderOrder = "CreatedAt" },
                new OrderBy { Field = "Categoria", FilderOrder = "Category" },
                new OrderBy { Field = "Marca", FilderOrder = "Brand" },
                new OrderBy { Field = "Preço", FilderOrder = "Price" },
            };
        }
    }
}
