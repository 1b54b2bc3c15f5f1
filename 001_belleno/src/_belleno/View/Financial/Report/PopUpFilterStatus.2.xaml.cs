using _belleno.Common;
using _belleno.Controller;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpFilterStatus : ViewBasePopUp
    {
    }
}
