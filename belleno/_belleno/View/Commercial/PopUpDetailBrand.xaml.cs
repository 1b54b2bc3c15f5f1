/*
 * Edits a brand bound to the popup's form, validates it and saves it to the local repository,
 * first posting it to the API when mobile data is on. The loading image serves as a busy flag that
 * blocks repeated save taps. Both saving and deleting notify subscribers through the callback
 * event and then close the popup.
 */
using System;
using System.Linq;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Commercial;
using _belleno.Repository;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailBrand : ViewBasePopUp {
        private readonly Repository<Model.Commercial.Brand> _repository = new Repository<Model.Commercial.Brand>();
        protected Model.Commercial.Brand _entity;
        public event EventHandler<Model.Commercial.Brand> CallbackEventHandlerBrand;
        protected bool _fromDetail;

        public PopUpDetailBrand(Model.Commercial.Brand Brand, bool fromDetail = false) {
            InitializeComponent();
            _fromDetail = fromDetail;
            _entity = Brand;
            BindingContext = _entity;
            // Width is the screen width minus 40 when opened from a detail view, otherwise minus
            // 30; a 400-wide screen gives 360 or 370.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - (_fromDetail ? 40 : 30);
        }

        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e) {
            await _animation.AnimateAsync(sender);

            // A visible loading image means a save is already running, so this tap is ignored.
            if (ImageLoading.IsVisible)
                return;

            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            BrandFluentValidation _BrandFluentValidation = new BrandFluentValidation();
            var validate = _BrandFluentValidation.Validate(_entity);

            if (validate.IsValid) {
                _entity.UpdatedAt = DateTime.Now;

                if (Session.Dashboard.MobileDataOn) {
                    ServiceBrandApi _serviceBrandApi = new ServiceBrandApi();
                    // The API's returned object replaces the entity, so the error check, the local
                    // save and the callback all use it.
                    _entity = await _serviceBrandApi.PostPutBrand(_entity);

                    if (_entity.Errors.Any()) {
                        await _messages.Show("Ocorreu um erro ao cadastrar / atualizar os tributos. Tente novamente", true, ETypeAlert.Error, 1, true, false);
                        LabelSave.IsVisible = true;
                        ImageLoading.IsVisible = false;
                        return;
                    }
                    else {
                        // After the server accepts the brand, it is stored locally as neither new
                        // nor awaiting sync.
                        _entity.Sync = false;
                        _entity.New = false;
                    }
                }

                if (!_entity.Errors.Any())
                    _repository.AddOrUpdate(_entity, false);

                // From a detail view the callback gets the saved brand and two popups are popped;
                // otherwise subscribers get null.
                if (_fromDetail) {
                    CallbackEventHandlerBrand?.Invoke(this, _entity);
                    await PopupNavigation.Instance.PopAsync(true);
                    await PopupNavigation.Instance.PopAsync(true);
                }
                else {
                    CallbackEventHandlerBrand?.Invoke(this, null);
                    Back();
                }
            }
            else {
                // On validation failure nothing is saved and every error message is shown
                // together.
                await _messages.Show(validate.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error, 1, false, false);
            }

            LabelSave.IsVisible = true;
            ImageLoading.IsVisible = false;
        }

        private void TapGestureRecognizerConfirmarExcluir_Tapped(object sender, EventArgs e) {
            // Deletion is local only; subscribers receive null, as after a non-detail save.
            _repository.DeleteById(_entity.BrandId);
            CallbackEventHandlerBrand?.Invoke(this, null);
            Back();
        }
    }
}
