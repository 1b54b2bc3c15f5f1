/*
 * Shows an "About" popup whose tap handlers each await the tapped element's animation before
 * acting. Logoff works in two steps: the tap opens a confirmation popup, and only a true result
 * from its callback tears down the session and the local database and returns to Login. Message,
 * dial and share failures are caught and shown as error alerts.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Administration;
using _belleno.Model.Authentication;
using _belleno.Model.Global;
using _belleno.Repository;
using _belleno.View.Authentication;
using _belleno.View.Common;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpAbout : _belleno.Common.ViewBasePopUp
    {
        public PopUpAbout()
        {
            InitializeComponent();
            // Built from the current Session values, so Session must already be populated when
            // this popup is constructed.
            var viewModel = new ViewModelBasePopUp<ApplicationUser, DataDeviceAndApp, DashboardView, Company>(Session.ApplicationUser, Session.DataDeviceAndApp, Session.Dashboard, Session.Company);

            // Ajusta pelo tamanho da tela
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;

            BindingContext = viewModel;
        }

        private async void TapGestureRecognizerLogoff_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var _PupUpConfirm = new PopUpConfirm(header: "Ao sair, todos os dados armazenados localmente serão perdidos, sem possibilidade de recuperação.", showWarnig: true, labelWarning: "Aviso: Essa operação não poderá ser desfeita.");
            // Subscribed before the push so that the confirmation result reaches the teardown
            // handler.
            _PupUpConfirm.CallbackEventHandlerConfirm += CallbackEventHandlerConfirmChange;

            await PopupNavigation.Instance.PushAsync(_PupUpConfirm, true);
        }

        private async void CallbackEventHandlerConfirmChange(object sender, bool e)
        {
            // A false result does nothing and leaves the popup stack as it is.
            if (e)
            {
                Session.Logoff();

                // The loading popup goes up before the database rebuild so that it is visible
                // while tables are dropped and recreated.
                await PopupNavigation.Instance.PushAsync(new Loading(), true);

                DataBase db = new DataBase();
                db.DropAllTables();
                // Recreating right after the drop leaves an empty schema ready for the next login.
                db.CreateAllTables();

                Session.ApplicationUser = null;
                Session.Company = null;

                App.ChangeTheme(false, false);

                // Login replaces the root page first, then every open popup (this one, any
                // confirmation still open, and Loading) is popped.
                Application.Current.MainPage = new Login();

                await PopupNavigation.Instance.PopAllAsync(true);
            }
        }

        private async void TapGestureRecognizerSendMessage_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            try
            {
                // Opening the URI throws if no app handles the scheme, which lands in the catch
                // below.
                await Launcher.OpenAsync(new Uri("whatsapp://send?phone=+5511900000000"));
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível enviar mensagem. Tente novamente", true, ETypeAlert.Error);
            }
        }

        private async void TapGestureRecognizerDialer_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            try
            {
                // This call is synchronous, so only errors it throws directly reach the catch.
                PhoneDialer.Open("11900000000");
            }
            catch (Exception)
            {
                await _messages.Show("Não é possível ligar. Tente novamente.", true, ETypeAlert.Error);
            }
        }

        private async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            try
            {
                // AppStore.STORE is passed as the shared text, and the second argument is the
                // share sheet's title.
                await Share.RequestAsync(AppStore.STORE, "Compartilhe nosso app");
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível compartilhar. Tente novamente.", true, ETypeAlert.Error);
            }
        }

        private async void TapGestureRecognizerUpdateApp_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Unlike the other actions, errors from OpenStore are not caught here.
            OpenStoreUpdateApp.OpenStore();
        }

        private async void TapGestureRecognizerHelp_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Dereferences Session.Company, which must be non-null when Help is tapped.
            await PopupNavigation.Instance.PushAsync(new PopWelcomGuest(Session.Company.LooseBankSlip), true);
        }
    }
}
