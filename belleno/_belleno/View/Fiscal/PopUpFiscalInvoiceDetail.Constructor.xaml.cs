/*
 * Constructs the popup and loads its XAML-defined layout.
 */
using _belleno.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{
    public partial class PopUpFiscalInvoiceDetail : ViewBasePopUp
    {
        public PopUpFiscalInvoiceDetail()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
