/*
 * Creates a PopUpProduct popup with no arguments and builds its layout from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;

namespace _belleno.View.Commercial
{
    public partial class PopUpProduct : ViewBasePopUp
    {
        public PopUpProduct()
        {
            // Loads the XAML markup; controls named in it stay null until this call runs.
            InitializeComponent();
        }
    }
}
