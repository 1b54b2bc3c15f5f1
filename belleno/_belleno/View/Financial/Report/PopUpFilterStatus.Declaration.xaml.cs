using _belleno.Common;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial.Report
{
    public partial class PopUpFilterStatus : ViewBasePopUp
    {
    }
}
