using _belleno.Common;
using static _belleno.Common.Enums;
using Xamarin.Forms;

namespace _belleno.Model.Global
{
    /// <summary>
    /// Picker row for the kind of payment condition. The current row is drawn bold in the primary colour.
    /// </summary>
    public class TypePaymentConditionView
    {
        public ETypePaymentCondition TypePaymentCondition { get; set; }
        public string TypePaymentConditionDescription => TypePaymentCondition.GetEnumDescription();
        public bool IsCurrent { get; set; }
        public string FontIsActive => !IsCurrent ? "Oxygen-Regular" : "Oxygen-Bold";
        public Color IsActiveColor => !IsCurrent ? Color.Gray : ColorsApp.PrimaryColorApp;
    }
}
