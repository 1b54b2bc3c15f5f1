using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using _belleno.Common;
using _belleno.Common.Clases.Financiero;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpAccountsReceivableReleasePendency : ViewBasePopUp
    {
    }
}
