using _belleno.Common;
using static _belleno.Common.Enums;
using Xamarin.Forms;

namespace _belleno.Model.Global
{
    /// <summary>
    /// Picker row for the reminder unit. The current row is drawn bold in the primary colour.
    /// </summary>
    public class TypeRememberView
    {
        public ETypeRemember TypeRemember { get; set; }
        public string TypeRememberDescription => TypeRemember.GetEnumDescription();
        public bool IsCurrent { get; set; }
        public string FontIsActive => !IsCurrent ? "Oxygen-Regular" : "Oxygen-Bold";
        public Color IsActiveColor => !IsCurrent ? Color.Gray : ColorsApp.PrimaryColorApp;
    }
}
