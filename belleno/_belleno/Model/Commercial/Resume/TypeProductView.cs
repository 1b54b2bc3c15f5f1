using _belleno.Common;
using static _belleno.Common.Enums;
using Xamarin.Forms;

namespace _belleno.Model.Commercial.Resume
{
    /// <summary>
    /// Row of the product type filter; ShowAll marks the "all" row, which has no type.
    /// </summary>
    public class TypeProductView
    {
        public ETypeProduct TypeProduct { get; set; }
        public string TypeProductName { get; set; }
        public string TypeProductDescription => ShowAll ? TypeProductName : TypeProduct.GetEnumDescription();
        public bool ShowAll { get; set; }
        public bool IsCurrent { get; set; }
        public string FontIsActive => !IsCurrent ? "Oxygen-Regular" : "Oxygen-Bold";
        public Color IsActiveColor => !IsCurrent ? Color.Gray : ColorsApp.PrimaryColorApp;
    }
}
