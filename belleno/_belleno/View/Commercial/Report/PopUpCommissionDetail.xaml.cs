/*
 * Shows one salesman's commission details for the date range held in Session.FiltersView. The
 * constructor binds the salesman and formatted dates for display. OnAppearing then fetches the
 * commission rows for the entity's ApplicationUserId. A button asks the server to email the same
 * report to the salesman, and tapping a row opens a further detail popup for that row.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpCommissionDetail : ViewBasePopUp
    {
        /// <summary>
        /// Supplies Salesman for display and ApplicationUserId for both requests.
        /// </summary>
        Model.Commercial.Resume.Commission _entity;

        ServiceApi _serviceApi = new ServiceApi();

        public PopUpCommissionDetail(Model.Commercial.Resume.Commission obj)
        {
            InitializeComponent();
            _entity = obj;
            // The anonymous object is built once, so the labels keep the dates read here, while
            // the requests read Session again when they run.
            BindingContext = new
            {
                Salesman = obj.Salesman,
                StartDate = Session.FiltersView.StartDate.FormatDatePtBRYY(),
                EndDate = Session.FiltersView.EndDate.FormatDatePtBRYY()
            };

            // Leaves a 30-unit margin against the device screen width.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
        }

        protected override async void OnAppearing()
        {
            await StarLoading();
            // Dates are sent as yyyy-MM-dd with the user id, so the list covers the displayed
            // range.
            LW.ItemsSource = await _serviceApi.GetWSGeneric<Model.Commercial.Resume.Commission>(string.Format("{0}?dateStart={1:yyyy-MM-dd}&dateEnd={2:yyyy-MM-dd}&applicationUserId={3}",
                   EndPoint.SaleCommissionSale,
                   Session.FiltersView.StartDate,
                   Session.FiltersView.EndDate,
                   _entity.ApplicationUserId));
            await EndLoading(false, "Ação realizada com sucesso");
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();
        }

        protected async void TapGestureRecognizerSendToSalesman_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Uses the same query shape as the listing against a different endpoint; the boolean
            // result picks the message and alert type.
            var result = await _serviceApi.GetWSGeneric(string.Format("{0}?dateStart={1:yyyy-MM-dd}&dateEnd={2:yyyy-MM-dd}&applicationUserId={3}",
                    EndPoint.SaleCommissionSaleSendMailToSalmesman,
                    Session.FiltersView.StartDate,
                    Session.FiltersView.EndDate,
                    _entity.ApplicationUserId));

            // The first string is the title and the second is the body, both chosen by the same
            // result.
            var message = new System.Collections.Generic.List<string> { result ? "Enviado e-mail" : "Erro ao enviar e-mail",
                result ? "E-mail enviado para " + _entity.Salesman + ", peça para ele acessar a caixa de e-mail" : "Verifique os alertas na tela principal do 360 (ícone sininho)" };

            await _messages.Show(message, true, result ? ETypeAlert.Success : ETypeAlert.Error, 1, true);
        }

        async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Model.Commercial.Resume.Commission objSelected = e.Item as Model.Commercial.Resume.Commission;
            (sender as ListView).SelectedItem = null; //desmarca
            await PopupNavigation.Instance.PushAsync(new PopUpCommissionSalesDetail(objSelected));
        }
    }
}
