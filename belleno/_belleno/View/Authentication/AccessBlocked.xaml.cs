/*
 * Lets a blocked user either recheck access or log off. Rechecking reloads the application user
 * through the API and, if active, replaces the main page. Logging off clears the session, empties
 * the local database and shows Login.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Common;
using _belleno.View.Global;

namespace _belleno.View.Authentication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccessBlocked : ViewBase
    {
        public AccessBlocked()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the user cannot leave the page that way.
            return true;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            StackLayoutAccessBlocked.IsVisible = false;
            ImageLoading.IsVisible = true;
            var applicationUserApi = new ServiceApplicationUserApi();
            await applicationUserApi.Get();
            // Session.ApplicationUser is read right after the API call returns.
            if (Session.ApplicationUser.IsActive)
            {
                // The cast gives both branches of the conditional the same Page type.
                Application.Current.MainPage = Session.Company.LooseBankSlip ? new MainPageLooseBankSlip() : (Page)new MainPage(EDirectTo.Main);
                Application.Current.MainPage.SetValue(NavigationPage.BarTextColorProperty,Color.White);
            }
            else await _messages.Show("Seu acesso continua bloqueado / cancelado. Entre em contato com o suporte");
            // When the main page was replaced, this only changes the discarded page.
            ImageLoading.IsVisible = false;
            StackLayoutAccessBlocked.IsVisible = true;
        }

        protected async void TapGestureRecognizerLogoff_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            Session.Logoff();
            await PopupNavigation.Instance.PushAsync(new Loading());
            var dbHelper = new DataBase();
            dbHelper.DropAllTables();
            // Dropping and then recreating the tables leaves them empty.
            dbHelper.CreateAllTables();
            Session.ApplicationUser = null;
            Session.Company = null;
            Application.Current.MainPage = new Login();
            App.ChangeTheme(false);
            // This removes the Loading popup that was pushed before the reset.
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
