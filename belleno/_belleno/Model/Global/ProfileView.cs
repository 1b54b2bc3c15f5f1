using _belleno.Common;
using static _belleno.Common.Enums;
using Xamarin.Forms;

namespace _belleno.Model.Global
{
    /// <summary>
    /// Picker row for the user profile; the caller fills the label. The current row is drawn bold in the primary colour.
    /// </summary>
    public class ProfileView
    {
        public EProfile Profile { get; set; }
        public string ProfileDescription { get; set; }
        public bool IsCurrent { get; set; }
        public string FontIsActive => !IsCurrent ? "Oxygen-Regular" : "Oxygen-Bold";
        public Color IsActiveColor => !IsCurrent ? Color.Gray : ColorsApp.PrimaryColorApp;
    }
}
