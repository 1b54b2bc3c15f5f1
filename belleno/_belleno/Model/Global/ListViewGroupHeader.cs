using static _belleno.Common.Enums;
using System.Collections.ObjectModel;

namespace _belleno.Model.Global
{
    /// <summary>
    /// A group of a grouped list or report: the header texts, and the rows themselves, since the
    /// group is the collection of its ItemsGroup rows.
    /// </summary>
    public class ListViewGroupHeader : ObservableCollection<ItemsGroup>
    {
        public string Header1 { get; set; }
        public string Header2 { get; set; }
        public string Header3 { get; set; }
        /// <summary>
        /// Period of the report, as printed on its header.
        /// </summary>
        public string Period { get; set; }
        public ETypeReport TypeReport { get; set; }
    }
}
