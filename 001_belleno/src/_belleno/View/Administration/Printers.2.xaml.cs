using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Printers : Common.ViewBasePopUp
    {

    }
}
