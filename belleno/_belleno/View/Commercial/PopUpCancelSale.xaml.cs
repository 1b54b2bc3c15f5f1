/*
 * Asks the user to confirm cancelling the session's current sale, then carries it out. A checkbox
 * gates the confirm frame, which stays half-transparent and disabled until the box is ticked. On
 * confirm, a Loading popup covers the work. Online mode fetches the sale's detail from the API,
 * deletes the sale, updates product stock from its items, clears the current sale and raises
 * CallbackEventHandlerSaleCancel. Offline mode cancels locally and rebuilds the main page.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using static _belleno.Common.Session;
using _belleno.Model.Commercial;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Common;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpCancelaSale : ViewBasePopUp
    {
        /// <summary>
        /// Set once in the constructor; on confirm it picks the API path or the local path.
        /// </summary>
        private bool _online;

        /// <summary>
        /// Raised only after an online cancellation, once the Loading popup is closed; the offline
        /// path replaces the main page instead.
        /// </summary>
        public event EventHandler CallbackEventHandlerSaleCancel;
        
        public PopUpCancelaSale(bool online = false)
        {
            InitializeComponent();
            
            _online = online;

            StacklayoutPopUp.WidthRequest = DataDeviceAndApp.screenWidth - 50;

            // Binds the view to the current sale as it stands when the popup opens.
            BindingContext = SaleCurrent;
        }

        protected async void TapGestureRecognizerCancelarSale_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await PopupNavigation.Instance.PushAsync(new Loading(), true);

            RepositoryProduct repositoryProduct = new RepositoryProduct();

            if (_online)
            {
                ServiceSaleHistoryApi serviceSaleHistoryApi = new ServiceSaleHistoryApi(null);

                Sale sale = await serviceSaleHistoryApi.GetDetail(SaleCurrent.SaleId);

                // On error the Loading popup is closed before the alert is shown, and nothing is
                // deleted or restocked.
                if (sale.Errors.Any())
                {
                    await PopupNavigation.Instance.PopAsync(true);
                    await _messages.Show(sale.Errors.FirstOrDefault(), true, ETypeAlert.Error);
                    return;
                }

                await serviceSaleHistoryApi.Delete(SaleCurrent.SaleId);

                // Stock is updated from the items of the detail fetched before the delete, not
                // from SaleCurrent, which is cleared on the next step.
                repositoryProduct.UpdateStockSale(sale.SaleItem, true);

                SaleCurrent = null;

                await PopupNavigation.Instance.PopAsync(true);

                CallbackEventHandlerSaleCancel?.Invoke(this, null);
            }
            else
            {
                ServiceSale serviceSale = new ServiceSale();

                // The offline totals read the current sale, which Cancel clears, so they go first.
                serviceSale.UpdateInvoiceOffline(false);

                await serviceSale.Cancel(SaleCurrent.SaleId);

                // Closes the Loading popup and this popup together before the main page is
                // replaced.
                await PopupNavigation.Instance.PopAllAsync(true);

                Application.Current.MainPage = new MainPage(EDirectTo.Main, false);
            }
        }

        protected async void TapGestureRecognizerNotCancelSale_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await PopupNavigation.Instance.PopAsync(true);
        }

        private void TapGestureRecognizerCheckBoxCancel_Tapped(object sender, EventArgs e)
        {
            CheckBoxCancel.IsChecked = !CheckBoxCancel.IsChecked;
        }

        /// <summary>
        /// Both ticking the box and tapping its label end here, so the confirm frame's state always
        /// follows the checkbox.
        /// </summary>
        private void CheckBoxCancel_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            FrameCancel.Opacity = CheckBoxCancel.IsChecked ? 1 : 0.5;
            FrameCancel.IsEnabled = CheckBoxCancel.IsChecked;
        }
    }
}
