using System;
using Xamarin.Forms;

namespace _belleno.Model.Global
{
    /// <summary>
    /// One row of a grouped list: up to eight texts whose meaning each list decides, plus the
    /// group headers repeated for printing.
    /// </summary>
    public class ItemsGroup
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Header1 { get; set; }
        public string Header2 { get; set; }
        public string ItemGroup1 { get; set; }
        public string ItemGroup2 { get; set; }
        public string ItemGroup3 { get; set; }
        public string ItemGroup4 { get; set; }
        public string ItemGroup5 { get; set; }
        public string ItemGroup6 { get; set; }
        public string ItemGroup7 { get; set; }
        public string ItemGroup8 { get; set; }
        public Color ItemGroupColor { get; set; }
        /// <summary>
        /// Status dot: a colour in hex or the name of a dot image, as the list's template reads it.
        /// </summary>
        public string CircleColor { get; set; }
    }
}
