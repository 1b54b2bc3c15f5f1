/*
 * Shows one sale's details in a popup, with its items listed and shortcuts to contact or locate
 * the client. When opened from history or with mobile data on, the constructor starts Load to
 * fetch the full sale from the service; otherwise it binds the passed sale at once. In both cases
 * the passed sale's form of payment is put back on the bound sale, and the content replaces the
 * loading image only once a sale is bound. The tap handlers read the client's phone and address
 * from whichever sale is bound at that moment.
 */
using Com.OneSignal;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Service;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSaleDetail : ViewBasePopUp
    {
        //###events
        public EventHandler CallbackEventHandlerSaleDetail;
        //###properties
        ServiceSaleHistoryApi _serviceApi = new ServiceSaleHistoryApi();
        Sale _sale;

        /// <summary>
        /// Kept from the passed sale because Load replaces _sale with the fetched object.
        /// </summary>
        Model.Financial.FormPayment _formPayment;
        bool _fromHistory;
        public PopUpSaleDetail(Sale obj, bool fromHistory)
        {
            InitializeComponent();
            _fromHistory = fromHistory;
            _sale = obj;
            _formPayment = _sale.FormPayment;

            // Load is async void and not awaited, so the constructor returns while the popup still
            // shows the loading image.
            if (_fromHistory || Session.Dashboard.MobileDataOn)
            {
                Load();
            }
            else
            {
                _sale.FormPayment = _formPayment;
                BindingContext = _sale;
                LW.ItemsSource = _sale.SaleItem;
                // List height comes from the item count, e.g. 3 items give 240 here, while Load
                // uses 60 per item.
                LW.HeightRequest = _sale.SaleItem.Count() * 80;
                StackLayoutView.IsVisible = true;
                ImageLoading.IsVisible = false;
            }
        }

        //###methods
        async void Load()
        {
            await Task.Delay(500);
            _sale = await _serviceApi.GetDetail(_sale.SaleId);
            // On error only the first message is shown, and the content stays hidden behind the
            // loading image.
            if (_sale.Errors.Any())
            {
                await _messages.Show(_sale.Errors.FirstOrDefault(), true, ETypeAlert.Error, 1, true, false);
            }
            else
            {
                _sale.FormPayment = _formPayment;
                BindingContext = _sale;
                LW.ItemsSource = _sale.SaleItem;
                LW.HeightRequest = _sale.SaleItem.Count() * 60;
                StackLayoutView.IsVisible = true;
                ImageLoading.IsVisible = false;
            }
        }
        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
        /// <summary>
        /// Clearing the selection keeps the tapped row from staying highlighted.
        /// </summary>
        private void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }
        private async void TapGestureRecognizerSendMessage_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The +55 country code is put before the client's number; failure to open the link
                // is caught and shown as an alert.
                await Launcher.OpenAsync(new Uri("whatsapp://send?phone=+55" + _sale.Client.CellPhone));
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível enviar mensagem. Tente novamente", true, ETypeAlert.Error, 1, false, false);
            }
        }
        private async void TapGestureRecognizerDialer_Tapped(object sender, EventArgs e)
        {
            try
            {
                PhoneDialer.Open(_sale.Client.CellPhone);
            }
            catch (Exception)
            {
                await _messages.Show("Não é possível ligar. Tente novamente.", true, ETypeAlert.Error, 1, false, false);
            }
        }
        private async void TapGestureRecognizerNaviagation_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Opens the device's map handler with the client address as the geo query.
                await Launcher.OpenAsync($"geo://?q={_sale.Client.Address}");
            }
            catch (Exception)
            {
                await _messages.Show("Não é possível iniciar a navegação até o endereço.", true, ETypeAlert.Error, 1, false, false);
            }

        }
    }
}
