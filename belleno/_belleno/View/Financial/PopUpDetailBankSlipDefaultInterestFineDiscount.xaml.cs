/*
 * Popup that fetches the bank slip default interest, fine and discount record from the API when it
 * appears and binds it to the form. Save sends that record back to the API and closes the popup,
 * and on disappearing the locally stored copy is replaced by it.
 */
using _belleno.Common;
using _belleno.Fonts;
using _belleno.Repository;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Model.Financial;

namespace _belleno.View.Financial
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpDetailBankSlipDefaultInterestFineDiscount : ViewBasePopUp
    {
        /// <summary>
        /// Replaced by the API result in OnAppearing; Save and OnDisappearing both act on whatever
        /// instance this field holds at that time.
        /// </summary>
        Model.Financial.BankSlipDefaultInterestFineDiscount _entity = new Model.Financial.BankSlipDefaultInterestFineDiscount();
        Service.ServiceBankSlipDefaultInterestFineDiscountApi _serviceBankSlipDefaultInterestFineDiscountApi = new Service.ServiceBankSlipDefaultInterestFineDiscountApi();
        Repository.Repository<Model.Financial.BankSlipDefaultInterestFineDiscount> _repository = new Repository.Repository<Model.Financial.BankSlipDefaultInterestFineDiscount>();

        public PopUpDetailBankSlipDefaultInterestFineDiscount()
        {
            InitializeComponent();

            // Leaves a 30-unit margin: on a 400-wide screen the popup requests 370.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
        }

        async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await _serviceBankSlipDefaultInterestFineDiscountApi.Update(_entity);

            await PopupNavigation.Instance.PopAsync(true);
        }

        protected override void OnDisappearing()
        {
            // Clears every stored row before adding, so the local store ends up holding just this
            // record.
            _repository.Delete();
            _entity.Sync = false;
            _entity.New = false;
            _repository.Add(_entity, false);

            base.OnDisappearing();
        }

        protected override async void OnAppearing()
        {
            await StarLoading();

            // Overwrites the field, so the record bound here is the one later persisted in
            // OnDisappearing.
            _entity = await _serviceBankSlipDefaultInterestFineDiscountApi.Get();

            BindingContext = _entity;

            await EndLoading(false, "Ação realizada com sucesso", false);

            base.OnAppearing();
        }
    }
}
