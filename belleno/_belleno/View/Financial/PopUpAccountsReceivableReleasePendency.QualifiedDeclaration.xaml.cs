using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial {
    public partial class PopUpAccountsReceivableReleasePendency : _belleno.Common.ViewBasePopUp {
    }
}
