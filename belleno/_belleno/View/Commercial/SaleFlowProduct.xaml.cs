/*
 * Three tap handlers open the product-type, brand and category selection popups on this sale-flow
 * page. Each one awaits the shared animation on the tapped control, colors its icon with the
 * primary color, builds a popup seeded with the page's current type, brand or category value,
 * hooks the page's matching callback to it and pushes it through the popup navigation stack.
 * Exceptions are logged through Debug, and the icon is set back to the alert color in the finally
 * block.
 */
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.View.Global;
using Com.OneSignal.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace _belleno.View.Commercial
{
    public partial class SaleFlowProduct : ViewBase
    {
        async void ImageShowTypeProduct_Tapped(object sender, EventArgs e)
        {
            // The finally block runs when PushAsync returns or an exception is caught, so the
            // highlight lasts through the animation and the push, and is always reset.
            try
            {
                await this._animation.AnimateAsync(sender);

                this.ImageShowTypeProduct.TextColor = ColorsApp.Primary;

                // The current _typeProduct is passed in so the popup opens with the existing
                // choice.
                PopUpSelectTypeProduct popUpSelectTypeProduct = new PopUpSelectTypeProduct(this._typeProduct, true);

                // A new popup is created on each tap, so the handler is attached to that instance
                // only.
                popUpSelectTypeProduct.CallbackEventHandlerSelectedTypeProduct += this.CallbackEventHandlerSelectedTypeProduct;

                await PopupNavigation.Instance.PushAsync(popUpSelectTypeProduct);
            }
            catch (Exception ex)
            {
                // The sender's string form is passed along to identify which control failed.
                new Debug().DebugCatch(ex, sender.ToString());
            }
            finally { this.ImageShowTypeProduct.TextColor = ColorsApp.BellAlert; }
        }

        async void ImagemFilterBrand_Tapped(object sender, EventArgs e)
        {
            try
            {
                await this._animation.AnimateAsync(sender);

                this.ImagemFilterBrand.TextColor = ColorsApp.Primary;

                // This passes true first and _brandId second, the reverse of the type popup's
                // argument order.
                PopUpSelectBrand popUpBrand = new PopUpSelectBrand(true, this._brandId);

                popUpBrand.CallbackEventSelectBrand += this.CallbackEventSelectBrand;

                await PopupNavigation.Instance.PushAsync(popUpBrand);
            }
            catch (Exception ex)
            {
                new Debug().DebugCatch(ex, sender.ToString());
            }
            finally { this.ImagemFilterBrand.TextColor = ColorsApp.BellAlert; }
        }

        async void ImageFilterCategory_Tapped(object sender, EventArgs e)
        {
            try
            {
                await this._animation.AnimateAsync(sender);

                this.ImageFilterCategory.TextColor = ColorsApp.Primary;

                // This takes the same argument order as the brand popup, with the current
                // _categoryId.
                PopUpSelectCategory popUpSelectCategory = new PopUpSelectCategory(true, this._categoryId);

                popUpSelectCategory.CallbackEventSelectCategory += this.CallbackEventSelectCategory;

                await PopupNavigation.Instance.PushAsync(popUpSelectCategory);
            }
            catch (Exception ex)
            {
                new Debug().DebugCatch(ex, sender.ToString());
            }
            finally { this.ImageFilterCategory.TextColor = ColorsApp.BellAlert; }
        }
    }
}
