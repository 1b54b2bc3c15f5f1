using _belleno.Common;
using _belleno.Model.Global;
using SQLite;
using System;
using Xamarin.Forms;

namespace _belleno.Model.Commercial
{
    /// <summary>
    /// Kind of sale (sale, budget, exchange, ...): whether it is invoiced, is a budget or puts
    /// goods back into the stock.
    /// </summary>
    [Table("TypeSale")]
    public class TypeSale : BaseModel
    {
        [PrimaryKey]
        public Guid TypeSaleId { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Display order of the choices.
        /// </summary>
        public int Order { get; set; }
        public bool IsBudget { get; set; }
        public bool SalesInvoice { get; set; }
        public bool InventoryEntry { get; set; }

        #region ViewModel
        /// <summary>
        /// Set by the picker on the chosen entry (false for the "all" entry).
        /// </summary>
        [Ignore]
        public bool IsSelected { get; set; }
        [Ignore]
        public string NameCapitalize => Name?.Capitalize();
        [Ignore]
        public string NameLowerCase => Name?.ToLower();
        [Ignore]
        public string FontIsActive => !IsSelected ? "Oxygen-Regular" : "Oxygen-Bold";
        [Ignore]
        public Color IsActiveColor => !IsSelected ? Color.Gray : ColorsApp.PrimaryColorApp;
        /// <summary>
        /// The type of the sale being made is shown bold in the type choice.
        /// </summary>
        [Ignore]
        public bool IsDefault => Session.SaleCurrent != null && Session.SaleCurrent.TypeSaleId == TypeSaleId;
        [Ignore]
        public string FontIsDefault => !IsDefault ? "Oxygen-Regular" : "Oxygen-Bold";
        [Ignore]
        public Color ColorIsDefault => !IsDefault ? ColorsApp.LabelDefault : ColorsApp.PrimaryColorApp;
        #endregion
    }
}
