using _belleno.Config;
using _belleno.Helper;
using _belleno.Messages;
using _belleno.Models;
using _belleno.Repositories;
using _belleno.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpAccountsReceivableReleasePendency : Common.ViewBasePopUp {
    }
}
