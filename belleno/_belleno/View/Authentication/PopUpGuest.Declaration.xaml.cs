using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Com.OneSignal;
using _belleno.Common;

namespace _belleno.View.Authentication
{
   public partial class PopUpGuest : ViewBasePopUp
   {}
}
