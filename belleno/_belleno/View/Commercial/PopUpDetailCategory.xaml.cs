/*
 * Edits a Category in a popup whose fields bind to it. Save validates it, sends it to the server
 * API when mobile data is on, and stores it in the local repository. Delete removes it locally by
 * id. Both report back through CallbackEventHandlerCategory. The fromDetail flag sets the popup
 * width and how save closes and notifies.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Commercial;
using _belleno.Repository;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpDetailCategory : ViewBasePopUp
	{
        protected Category _entity;

        private Repository<Category> _repository = new Repository<Category>();

        public EventHandler<Category> CallbackEventHandlerCategory;
        protected bool _fromDetail;
        public PopUpDetailCategory (Category Category, bool fromDetail = false)
		{
			InitializeComponent ();
            _fromDetail = fromDetail;
			_entity = Category;

			this.BindingContext = _entity;
            // For example, a screen width of 400 gives 360 when opened from detail and 370
            // otherwise.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - (_fromDetail == true ? 40 : 30);
        }

        async void TapGestureRecognizerSave_Tapped(System.Object sender, System.EventArgs e)
        {

            //Validar Animação do Click
            await _animation.AnimateAsync(sender);

            // A visible loading image means a save is already running, so repeated taps are
            // ignored.
            if (ImageLoading.IsVisible == true)
                return;

            ImageLoading.IsVisible = true;
            LabelSave.IsVisible = false;

            CategoryFluentValidation validations = new CategoryFluentValidation();

            var result = validations.Validate(_entity);

            if (result.IsValid)
            {
                _entity.UpdatedAt = DateTime.Now;

                if (Session.Dashboard.MobileDataOn == true)
#pragma warning disable CS0618 // O tipo ou membro é obsoleto
                {
                    var serviceAPI = new Service.ServiceCategoryApi();

                    // The API result replaces the bound entity, so later steps use what the server
                    // returned.
                    _entity = await serviceAPI.PostPutCategory(_entity);
                    if (_entity.Errors.Any())
                    {
                        // This early return skips the reset at the end, so the save label and
                        // loading image are restored here.
                        await this._messages.Show("Ocorreu um erro ao cadastrar / atualizar os tributos. Tente novamente",
                            true, ETypeAlert.Error, 1, true);
                        LabelSave.IsVisible = true;
                        ImageLoading.IsVisible = false;
                        return;
                    }

                    // Both flags are cleared only after a successful API call; offline saves keep
                    // their existing values.
                    _entity.Sync = false;
                    _entity.New = false;
                }
#pragma warning restore CS0618 // O tipo ou membro é obsoleto

                if (_entity.Errors.Any() == false)
                    _repository.AddOrUpdate(_entity);

                //Callback retorno
                if (_fromDetail)
                {
                    CallbackEventHandlerCategory?.Invoke(this, _entity);

                    // Two pops close this popup and the detail popup that opened it.
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                }
                else
                {
                    // Outside detail mode the callback receives null rather than the saved entity.
                    CallbackEventHandlerCategory?.Invoke(this, null);
                    Back();
                }

            }
            else
                await this._messages.Show(result.Errors.Select(ew => ew.ErrorMessage).ToList(),
                    true, ETypeAlert.Error, 1);

            LabelSave.IsVisible = true;
            ImageLoading.IsVisible = false;
        }

        void TapGestureRecognizerConfirmarExcluir_Tapped(System.Object sender, System.EventArgs e)
        {
            // The record is removed only from the local repository, and the callback still
            // receives the deleted entity.
            _repository.DeleteById(_entity.CategoryId);
            CallbackEventHandlerCategory?.Invoke(this, _entity);
            this.Back();
        }
    }
}
