/*
 * Creates the bank slip detail popup and loads its layout from XAML when an instance is built.
 */
namespace _belleno.View.Financial.Report
{
    using _belleno.Common;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using _belleno.Model;
    using Rg.Plugins.Popup.Services;
    using _belleno.Service;
    using Xamarin.Essentials;

    public partial class ReportBankSlipDetail : ViewBasePopUp
    {        
        public ReportBankSlipDetail()
        {
            // Builds the XAML-defined layout and assigns its named elements, so it must run before
            // any code uses them.
            InitializeComponent();            
        }                
    }
}
