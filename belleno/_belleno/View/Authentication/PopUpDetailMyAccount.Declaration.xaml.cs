using Xamarin.Forms.Xaml;

namespace _belleno.View.Authentication
{
    public partial class PopUpDetailMyAccount : _belleno.Common.ViewBasePopUp
    {
    }
}
