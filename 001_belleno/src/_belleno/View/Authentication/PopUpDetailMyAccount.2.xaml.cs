using Xamarin.Forms.Xaml;

namespace _belleno.View.Authentication
{
    public partial class PopUpDetailMyAccount : _belleno.Common.ViewBasePopUp
    {
        public PopUpDetailMyAccount()
        {
            // Builds the XAML layout; named elements like ImageLoading stay null until this runs.
            InitializeComponent();
        }
    }
}
