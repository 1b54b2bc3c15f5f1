/*
 * Shows the signed-in user's account in a popup and handles three actions: changing the password,
 * refreshing the API token and copying a file to the cache. Loading fetches the user, takes it
 * from Session.ApplicationUser into _entity and binds it to the view. The password and token
 * handlers swap their label for a spinner while the service call runs, then swap back.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Service;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Authentication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailMyAccount : ViewBasePopUp
    {
        /// <summary>
        /// Bound as BindingContext; it is null until Loading has finished.
        /// </summary>
        protected Model.Authentication.ApplicationUser _entity;
        ServiceApi _serviceApi = new ServiceApi();
        public PopUpDetailMyAccount()
        {
            InitializeComponent();

            // Loading is async void and not awaited, so the constructor returns before the user
            // data arrives.
            Loading();

            // Leaves a 20-unit margin on each side, e.g. a 400-wide screen gives a 360-wide popup.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 40;
        }
        async void Loading()
        {
            await Task.Delay(500);

            var _service = new ServiceApplicationUserApi(null);
            await _service.Get();
            _entity = Session.ApplicationUser;

            BindingContext = _entity;
            // The content is shown and the spinner hidden only after the entity is bound.
            StackLayoutView.IsVisible = true;
            ImageLoading.IsVisible = false;
        }

        async void TapGestureRecognizerSave_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            var fluentValidation = new ApplicationUserFluentValidation();

            // UpdatedAt is stamped before validation, so it is set even when validation fails.
            _entity.UpdatedAt = DateTime.Now;

            var results = fluentValidation.Validate(_entity);
            if (results.IsValid)
            {
                // This check runs only after validation passes, and it returns before the spinner
                // is shown.
                if (_entity.NewPassword != _entity.ConfirmPassword)
                {
                    await _messages.Show("Nova senha e confirma nova senha não conferem", true, ETypeAlert.Error, 1, false, false);
                    return;
                }

                ImageLoadingPassword.IsVisible = true;
                LabelPassowrd.IsVisible = false;
                // PutApplicationUserPassword takes no arguments, so the passwords reach it through
                // Session.ApplicationUser.
                Session.ApplicationUser.OldPassword = _entity.OldPassword;
                Session.ApplicationUser.NewPassword = _entity.NewPassword;

                var passwordChanged = await _serviceApi.PutApplicationUserPassword();

                if (!passwordChanged)
                {
                    await CloseLoadingForce();
                    await _messages.Show("Não foi possível atualizar sua senha. Verifique a senha atual", true, ETypeAlert.Error, 1, false, false);
                }
                else
                    await _messages.Show("Senha atualizada com sucesso", true, ETypeAlert.Success, 1, true, false);
            }
            else
                await _messages.Show(results.Errors.Select(ew => ew.ErrorMessage).ToList(), true, ETypeAlert.Error, 1, false, false);
            
            // Every path that does not return early restores the label here, including validation
            // failure.
            LabelPassowrd.IsVisible = true;
            ImageLoadingPassword.IsVisible = false;
        }

        async void TapGestureRecognizerUpdateToken_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            ImageLoadingToken.IsVisible = true;
            LabelUpdateToken.IsVisible = false;
            // The spinner stays visible until this call completes.
            var tokenUpdated = await _serviceApi.PostTokenAPIRefresh();
            if(tokenUpdated)
                await _messages.Show("Token atualizado com sucesso", true, ETypeAlert.Success, 1, true, false);
            else
                await _messages.Show("Erro ao atualizar o token. Acione o suporte", true, ETypeAlert.Error, 1, true, false);

            LabelUpdateToken.IsVisible = true;
            ImageLoadingToken.IsVisible = false;
        }

        async void TapGestureRecognizerBackup_Tapped(System.Object sender, System.EventArgs e)
        {
            // Runs with no animation, spinner or message.
            var _serviceFile = new ServiceFile();
            await _serviceFile.CopyFileToCache();
        }
    }
}
