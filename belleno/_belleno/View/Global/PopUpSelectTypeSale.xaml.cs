/*
 * Shows a popup list of sale types loaded through the repository, optionally with an extra "all"
 * entry, and hands the tapped entry to a subscriber before closing. The "all" entry is recognised
 * only by its Name text.
 */
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Repository;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectTypeSale : ViewBasePopUp
    {
        public EventHandler<TypeSale> CallbackEventHandlerSelectedTypeSale;
        private TypeSale _selected;

        public PopUpSelectTypeSale(bool includeAll = true)
        {
            InitializeComponent();

            var repo = new Repository<TypeSale>();
            var list = repo.GetAll("Name", true).ToList();
            // The extra entry is an unsaved TypeSale with only Name set, so the tap handler must
            // match that exact text.
            if (includeAll)
            {
                list.Add(new TypeSale
                {
                    Name = "Todos (somente faturados)",
                });
            }
            LW.ItemsSource = list;
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            _selected = (e.Item as TypeSale);
            // IsSelected ends up false for the "all" entry and true for every real type, letting
            // subscribers tell them apart.
            _selected.IsSelected = _selected.Name != "Todos (somente faturados)";
            (sender as ListView).SelectedItem = null;
            // The subscriber runs before the popup is removed.
            CallbackEventHandlerSelectedTypeSale?.Invoke(this, _selected);
            await PopupNavigation.Instance.PopAsync();
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, System.EventArgs e)
        {
            // Cancel closes after the animation without invoking the callback.
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
