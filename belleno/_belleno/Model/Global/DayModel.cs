/*
 * One weekday entry for the picker: the current day shows in bold with the primary color, and
 * every other day shows in regular gray.
 */
using _belleno.Common;
using Xamarin.Forms;

namespace _belleno.Model.Global
{
    public class DayModel
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public bool IsCurrent { get; set; }
        public string FontIsActive => !IsCurrent ? "Oxygen-Regular" : "Oxygen-Bold";
        public Color IsActiveColor => !IsCurrent ? Color.Gray : ColorsApp.PrimaryColorApp;
    }
}
