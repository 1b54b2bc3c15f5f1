using _belleno.Common;
using static _belleno.Common.Enums;
using Xamarin.Forms;

namespace _belleno.Model.Global
{
    /// <summary>
    /// Picker row for the kind of PIX key; the caller fills the label. The current row is drawn bold in the primary colour.
    /// </summary>
    public class TypeKeyPIXView
    {
        public ETypeKeyPIX TypeKeyPIX { get; set; }
        public string TypeKeyPIXDetail { get; set; }
        public bool IsCurrent { get; set; }
        public string FontIsActive => !IsCurrent ? "Oxygen-Regular" : "Oxygen-Bold";
        public Color IsActiveColor => !IsCurrent ? Color.Gray : ColorsApp.PrimaryColorApp;
    }
}
