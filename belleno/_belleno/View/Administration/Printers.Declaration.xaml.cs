using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    public partial class Printers : _belleno.Common.ViewBasePopUp
    {

    }
}
