using _belleno.ViewModel.Authentication;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Authentication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailMyAccount : Common.ViewBasePopUp
    {
        public PopUpDetailMyAccount()
        {
            // Builds the XAML layout; named elements like ImageLoading stay null until this runs.
            InitializeComponent();
        }
    }
}
