using _belleno.Common;
using static _belleno.Common.Enums;
using Xamarin.Forms;

namespace _belleno.Model.Global
{
    /// <summary>
    /// Picker row for the receivable filter; the caller fills both labels. The current row is drawn bold in the primary colour.
    /// </summary>
    public class TypeReceivableView
    {
        public ETypeReceivable TypeReceivable { get; set; }
        public string TypeReceivableDescription { get; set; }
        /// <summary>
        /// Names the date the filter applies to, shown next to the period.
        /// </summary>
        public string TypeReceivableDescriptionLabel { get; set; }
        public bool IsCurrent { get; set; }
        public string FontIsActive => !IsCurrent ? "Oxygen-Regular" : "Oxygen-Bold";
        public Color IsActiveColor => !IsCurrent ? Color.Gray : ColorsApp.PrimaryColorApp;
    }
}
