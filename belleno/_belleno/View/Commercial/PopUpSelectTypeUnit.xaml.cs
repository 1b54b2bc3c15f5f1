/*
 * Shows a popup listing every TypeUnit from the repository, ordered by "Initials". Tapping a row
 * raises CallbackEventSelectTypeUnit with that unit and closes the popup, while cancel plays an
 * animation and then closes it.
 */
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Repository;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelecionarTypeUnit : ViewBasePopUp
    {
        public event EventHandler<TypeUnit> CallbackEventSelectTypeUnit;
        public PopUpSelecionarTypeUnit()
        {
            InitializeComponent();

            Repository<TypeUnit> repository = new Repository<TypeUnit>();

            LW.ItemsSource = repository.GetAll("Initials",false);
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as TypeUnit;

            var lw = (sender as ListView);

            lw.SelectedItem = null;

            // Subscribers get the unit before the popup is popped. Item is null if the tapped row
            // is not a TypeUnit.
            this.CallbackEventSelectTypeUnit?.Invoke(this, item);

            await PopupNavigation.Instance.PopAsync();
        }

        private async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            // The animation is awaited so it finishes before the popup closes.
            await _animation.AnimateAsync(sender);

            await PopupNavigation.Instance.PopAsync();
        }
    }
}
