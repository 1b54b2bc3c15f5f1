using _belleno.Common;
using Xamarin.Forms;

namespace _belleno.Model.Global
{
    /// <summary>
    /// One sort choice: Field is the label shown, FilderOrder the key the list sorts by. The
    /// entry with an empty FilderOrder stands for the default order.
    /// </summary>
    public class OrderBy
    {
        public string Field { get; set; } = "";
        public string FilderOrder { get; set; } = "";
        public bool IsOrdened { get; set; }
        public bool IsOrdenedAZ09 { get; set; }
        public Color ColorSelected => IsOrdened ? ColorsApp.PrimaryColorApp : Color.Gray;
    }
}
