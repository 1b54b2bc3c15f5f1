/*
 * Login page that validates the entered email and password and shows a loading image while a
 * request runs. It prepares the local database tables, then either signs in through ServiceApi and
 * opens Synchronize, or asks the API to send a new password. The visibility of ImageLoadingLogin
 * is the busy state that both request handlers check and set. A tap handler opens the guest popup,
 * and another toggles password visibility through the bound view model.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Authentication;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Administration;
using _belleno.ViewModel.Authentication;

using Rg.Plugins.Popup.Services;

using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Authentication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        private Custom.AnimationEffect _animation = new Custom.AnimationEffect();
        private _belleno.Common.Messages _messages = new _belleno.Common.Messages();
        private ServiceApi _serviceApi = new ServiceApi();

        /// <summary>
        /// Serves as the BindingContext, so changes to its IsPassword property reach the view
        /// through bindings.
        /// </summary>
        private LoginViewModel _entity = new LoginViewModel();
        
        public Login()
        {
            InitializeComponent();

            BindingContext = _entity;

            // Only on iOS is the guest frame shown or hidden in code, and it appears only when
            // today is after a fixed cutoff date; on other platforms it keeps its XAML visibility.
            if(Device.RuntimePlatform == "iOS")
            {
                var dtEnd = new DateTime(2022, 04, 26);
                var dtNow = DateTime.Today.Date;

                FrameGuest.IsVisible = dtNow.Date > dtEnd.Date;
            }
        }

        private async void TapGestureRecognizerLoginGuest_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await PopupNavigation.Instance.PushAsync(new PopUpGuest());
        }

        private async void TapGestureRecognizerLogin_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // A visible loading image means a request is already running, so further taps return
            // at once.
            if (ImageLoadingLogin.IsVisible)
                return;

            // Whitespace-only input passes this check, then becomes empty after Trim below.
            if (String.IsNullOrEmpty(EntryEmail.Text) || String.IsNullOrEmpty(EntryPassword.Text))
            {
                await _messages.Show("Informe os dados e tente novamente");
                return;
            }

            // Swap the label for the loading image; both are restored after either result is
            // shown.
            LabelLogin.IsVisible = false;
            ImageLoadingLogin.IsVisible = true;

            await Task.Delay(500);

            // Creates the local tables before every API call.
            DataBase database = new DataBase();
            database.CreateAllTables();

            bool sucesso = await _serviceApi.LoginApiAsync(EntryEmail.Text.Trim(), EntryPassword.Text.Trim());

            // Passes false to Synchronize and shows it as a modal page.
            if (sucesso)
                await Navigation.PushModalAsync(new Synchronize(false));
            else
                await _messages.Show("Erro ao tentar logar. Verifique seu dados e tente novamente", true, ETypeAlert.Error);

            ImageLoadingLogin.IsVisible = false;
            LabelLogin.IsVisible = true;
        }

        private void TapGestureRecognizerVisibility_Tapped(object sender, EventArgs e)
        {
            _entity.IsPassword = !_entity.IsPassword;
        }

        private async void TapGestureRecognizerRemenberPassword_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            if (ImageLoadingLogin.IsVisible)
                return;

            if (String.IsNullOrEmpty(EntryEmail.Text))
            {
                await _messages.Show("Informe seu e-mail para receber uma nova senha");
                return;
            }

            LabelLogin.IsVisible = false;
            ImageLoadingLogin.IsVisible = true;

            await Task.Delay(500);

            DataBase database = new DataBase();
            database.CreateAllTables();

            // The email is lowercased but not trimmed here.
            var rnmPassword = await _serviceApi.RememberPassword(EntryEmail.Text.ToLower());

            // Any entry in Errors shows the error alert; otherwise the success message names the
            // lowercased address.
            if (rnmPassword.Errors.Any())
            {
                await _messages.Show("Erro ao tentar logar. Verifique seu dados e tente novamente", true, ETypeAlert.Error);
            }
            else
            {
                await _messages.Show($"Uma nova senha foi enviado para {EntryEmail.Text.ToLower()}. Verifique sua caixa de entrada ou spam, caso não esteja na caixa de entrada", true, ETypeAlert.Success);
            }

            ImageLoadingLogin.IsVisible = false;
            LabelLogin.IsVisible = true;
        }
    }
}
