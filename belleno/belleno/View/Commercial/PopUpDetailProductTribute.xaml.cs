/*
 * A popup for editing a product's tax data, working directly on the product passed in, which is
 * also its binding context. Tapping NCM opens a selection popup whose callback writes the chosen
 * code and id into that product. Save raises CallbackEventTributeProduct with the same product and
 * closes; cancel only closes, so an NCM already chosen stays on the product.
 */
using _belleno.Common;
using _belleno.View.Fiscal;
using _belleno.Model.Commercial;
using _belleno.Model.Fiscal;
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailProductTribute : ViewBasePopUp
    {
        private Product _entity;
        public event EventHandler<Product> CallbackEventTributeProduct;
        public PopUpDetailProductTribute(Product product)
        {
            InitializeComponent();
            _entity = product;
            BindingContext = _entity;

        }       
      

        protected async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Raised before the popup is popped; the null-conditional call skips it when nobody
            // subscribed.
            CallbackEventTributeProduct?.Invoke(this, _entity);

            await PopupNavigation.Instance.PopAsync();
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();
        }

        private async void TapGestureRecognizerNCM_Tapped(object sender, EventArgs e)
        {

            var popUp = new PopUpSelectNCM();
            // Subscribing before the push makes sure the selection reaches this popup.
            popUp.CallbackEventSelectNCM += CallbackEventSelectNCM;
            await PopupNavigation.Instance.PushAsync(popUp);


        }

        private void CallbackEventSelectNCM(object sender, TributeNCM e)
        {
            // Both the code and its id are stored so they stay in step.
            _entity.NCM = e.NCM;
            _entity.TributeNCMId = e.TributeNCMId;
            LabelSelectNCM.Text = e.NCM;
            LabelSelectNCM.TextColor = ColorsApp.LabelDefault;

        }
    }
}
