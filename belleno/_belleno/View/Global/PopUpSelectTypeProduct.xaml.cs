using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial.Resume;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectTypeProduct : ViewBasePopUp
    {

        public EventHandler<TypeProductView> CallbackEventHandlerSelectedTypeProduct;
        ETypeProduct? _type;
        private bool _includeAll;
        public PopUpSelectTypeProduct(ETypeProduct? type, bool includeAll = true)
        {
            // Must run before Load, which assigns LW.ItemsSource.
            InitializeComponent();
            _includeAll = includeAll;
            _type = type;
            Load();
        }
        public void Load()
        {
            List<TypeProductView> typeProducts = new List<TypeProductView>()
            {
                new TypeProductView(){TypeProductName = ETypeProduct.Product.GetEnumDescription(), TypeProduct = ETypeProduct.Product, IsCurrent = _type.HasValue ? _type.Value == ETypeProduct.Product : false, ShowAll = false},
                new TypeProductView(){TypeProductName = ETypeProduct.Service.GetEnumDescription(), TypeProduct = ETypeProduct.Service, IsCurrent = _type.HasValue ? _type.Value ==ETypeProduct.Service: false, ShowAll = false}
            };

            if (_includeAll)
            {
                // Appended last. With a null type and includeAll false, no entry is flagged
                // current.
                typeProducts.Add(
                     new TypeProductView() { TypeProductName = "Todos", IsCurrent = !_type.HasValue, ShowAll = true }
                    );
            }

            LW.ItemsSource = typeProducts;
        }
        private async void LW_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            TypeProductView type = e.Item as TypeProductView;
            (sender as ListView).SelectedItem = null;
            // Fires before the popup is popped, so handlers run while it is still open.
            CallbackEventHandlerSelectedTypeProduct?.Invoke(this, type);
            await PopupNavigation.Instance.PopAsync(true);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, System.EventArgs e)
        {
            // Waits for the tap animation before closing.
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
