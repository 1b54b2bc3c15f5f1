using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using _belleno.Common;

namespace _belleno.View.Financial
{
    public partial class PopUpAccountsReceivableReleasePendency : ViewBasePopUp
    {
    }
}
