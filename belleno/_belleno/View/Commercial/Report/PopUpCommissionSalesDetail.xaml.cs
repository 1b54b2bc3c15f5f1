/*
 * Shows a popup with sale detail lines for one commission. The constructor binds the given
 * Commission and sizes the popup from the screen width. Each time the popup appears, it fetches
 * detail rows for that commission's SaleId and fills the list. Tapping cancel closes it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Service;
using _belleno.Common;
using _belleno.Model.Commercial.Resume;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpCommissionSalesDetail : ViewBasePopUp
    {
        readonly ServiceApi _serviceApi = new ServiceApi();

        Commission _entity;        

        public PopUpCommissionSalesDetail(Commission obj)
        {
            InitializeComponent();
            _entity = obj;
            this.BindingContext = _entity;

            // Leaves a 50-unit margin: a 400-wide screen gives a 350-wide popup.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 50;
        }

        protected async override void OnAppearing()
        {
            await StarLoading();
            // The sale is chosen by appending the entity's SaleId as the saleId query parameter.
            var response = await _serviceApi.GetWSGeneric<Commission>(string.Format("{0}?saleId={1}", EndPoint.SaleCommissionSaleDetail, _entity.SaleId), true);

            LW.ItemsSource = response;
            await EndLoading(false, "Ação realizada com sucesso", false);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        private void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = sender as ListView;
            // Clears the selection so a tapped row does not stay highlighted and can be tapped
            // again.
            item.SelectedItem = null;
        }
    }
}
