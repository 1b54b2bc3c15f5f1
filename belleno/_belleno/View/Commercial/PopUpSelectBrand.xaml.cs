/*
 * Shows brands from the repository, sorted by name, in a popup list, with an optional extra "all
 * brands" entry, and reports the user's choice through CallbackEventSelectBrand before closing.
 * Cancelling raises the event with null. Creating a brand opens a detail popup whose callback
 * reloads the list and forwards the new brand through the same event, without closing this popup.
 */
using System;
using System.Linq;
using _belleno.Model.Commercial;
using _belleno.Repository;
using Rg.Plugins.Popup.Services;
using _belleno.Common;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectBrand : ViewBasePopUp
    {
        private readonly Repository<Brand> repository = new Repository<Brand>();

        public event EventHandler<Brand> CallbackEventSelectBrand;

        public PopUpSelectBrand(bool includeAll=true, Guid? brandId= null)
        {
            InitializeComponent();                     
            
            var list = repository.GetAll("Name", false).ToObservableCollection();
            if (includeAll)
            {
                // The all-brands entry goes after the sorted brands, and the new-brand frame is
                // hidden while it is shown.
                list.Add(new Brand { Name = "TODAS MARCAS", ShowAll = true });
                FrameNew.IsVisible = false;
            }

            // Highlights the brand matching brandId, or the all-brands entry when no id is given.
            if (brandId != null)
                list.FirstOrDefault(ew => ew.BrandId == brandId).IsOrdened = true;
            else if(includeAll)
                list.FirstOrDefault(ew => ew.ShowAll).IsOrdened = true;

            LW.ItemsSource = list;
        }

        async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var brand = e.Item as Brand;
            ((ListView)sender).SelectedItem = null;

            CallbackEventSelectBrand?.Invoke(this, brand);

            await PopupNavigation.Instance.PopAsync(true);
        }

        async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            CallbackEventSelectBrand?.Invoke(this, null);
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void TapGestureRecognizerNewBrand_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var popUpDetailBrand = new PopUpDetailBrand(new Brand { New=true },true);
            popUpDetailBrand.CallbackEventHandlerBrand += CallbackEventHandlerBrand;
            await PopupNavigation.Instance.PushAsync(popUpDetailBrand,true);
        }

        private void CallbackEventHandlerBrand(object sender, Brand e)
        {
            // The reload shows only the repository's brands, without the all-brands entry.
            LW.ItemsSource = repository.GetAll("Name", false);

            CallbackEventSelectBrand?.Invoke(this, e);
        }
    }
}
