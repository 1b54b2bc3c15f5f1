/*
 * Runs the home screen for loose bank slips. The constructor fills the header from Session, sizes
 * the list and wires pull-to-refresh. LoadDashboardOnline, run on each appearance, on refresh and
 * after a bank slip detail callback, fetches the balance and the first page of bank slip history
 * together. It fills the list, then sends the user to a blocking or plan screen when Session flags
 * require it. Tap handlers first animate the tapped element and then open a popup or modal page;
 * the company and bank slip popups report back through callbacks that update the header or reload
 * the data.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Custom;
using _belleno.Model.Administration;
using _belleno.Model.Financial.Resume;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Administration;
using _belleno.View.Authentication;
using _belleno.View.Commercial;
using _belleno.View.Financial;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    public partial class MainPageLooseBankSlip : ContentPage
    {
        private AnimationEffect _animation = new AnimationEffect();
        private readonly Messages _messages = new Messages();

        public MainPageLooseBankSlip(bool guest = false)
        {
            InitializeComponent();
            _belleno.Common.StatusBarColor.SetStatusBarColor();

            // Screens of 640 or less get a list a third of the screen height and taller screens
            // get half, so a height of 800 gives 400.
            LW.HeightRequest = Session.DataDeviceAndApp.screenHeight <= 640 ? Session.DataDeviceAndApp.screenHeight / 3 : Session.DataDeviceAndApp.screenHeight / 2;

            LabelSalesman.Text = Session.ApplicationUser.NameDetail;
            LabelVersionApp.Text = Session.DataDeviceAndApp.appVersion;

            // Binding to Session.Dashboard lets XAML bindings, such as the dark theme flag set in
            // the theme toggle, follow the shared dashboard object.
            BindingContext = Session.Dashboard;

            LabelNameFantasy.Text = Session.Company.NameFantasy;
            CachedImageLogo.Source = Session.Company.Photo;

            // Guest companies are offered a subscription label, others a plan change label;
            // OnAppearing repeats this so the label follows changes to Guest.
            LabelPlan.Text = Session.Company.Guest ? "Assinar plano" : "Mudar plano";

            LW.RefreshCommand = new Command(async () =>
            {
                // The spinner is set on here and switched off only at the end of
                // LoadDashboardOnline.
                LW.IsRefreshing = true;

                await LoadDashboardOnline();
            });

            if (guest || Session.Company.ShowWelcome)
            {
                // The guest argument or the company's ShowWelcome flag triggers the welcome popup;
                // before it opens, the repository's UpdateGeneric receives the Company,
                // ShowWelcome and "1" values.
                var repositoryCompany = new Repository<Model.Administration.Company>();
                repositoryCompany.UpdateGeneric("Company", "ShowWelcome", "1");
                ShowPopWelcomGuest();
            }
        }

        private async void ShowPopWelcomGuest()
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopWelcomGuest(true), true);
        }

        protected override void OnAppearing()
        {
            // The returned task is not awaited, so base.OnAppearing runs while loading is still
            // under way.
            LoadDashboardOnline();

            LabelPlan.Text = Session.Company.Guest ? "Assinar plano" : "Mudar plano";

            base.OnAppearing();
        }

        private async Task LoadDashboardOnline()
        {
            // Both requests start only after this half-second pause.
            await Task.Delay(500);

            var complete = _serviceApi.GetAllDataOnlineLooseBankSlip();
            var listBankSlips = _serviceBankSlipHistoryApi.GetList(1);

            // The two requests run concurrently; Result is read below only after both have
            // finished.
            await Task.WhenAll(listBankSlips, complete);

            // The list is shown only when the first page has items; otherwise the empty label
            // appears, and the loading image is hidden either way.
            LW.IsVisible = listBankSlips.Result.Data.Data.Any();
            LW.ItemsSource = listBankSlips.Result.Data.Data;
            ImageLoading.IsVisible = false;
            LabelEmpty.IsVisible = LW.IsVisible == false;

            //caso tenha alterado o acesso, faz logout forçado!
            if (Session.ApplicationUser.IsActive == false)
            {
                await Navigation.PushModalAsync(new AccessBlocked());
                return;
            }

            //Caso o acesso dele tenha expirado, pede para renovar
            if (Session.Company.AccessExpired)
            {
                await Navigation.PushModalAsync(new PlansSignature(false, true));
                return;
            }

            // The header is refreshed from Session here, since the online load may have changed
            // the company data.
            CachedImageLogo.Source = Session.Company.Photo;
            LabelNameFantasy.Text = Session.Company.NameFantasy;
            LabelBalanceBankSlip.Text = complete.Result.BalanceBankSlipDetail;

            LabelBalanceBankSlip.IsVisible = true;
            ImageLoadingBalance.IsVisible = false;


            LW.IsRefreshing = false;
        }

        private async void TapGestureRecognizerApplicationUser_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopUpDetailMyAccount(), true);

        }

        private async void TapGestureRecognizerCompany_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var pop = new PopUpDetailMyCompany();
            // The popup raises this event with the edited company, so the logo and name update
            // without a reload.
            pop.CallbackEventCompany += CallbackEventCompany;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(pop, true);
        }

        private void CallbackEventCompany(object sender, Company e)
        {
            CachedImageLogo.Source = e.Photo;
            LabelNameFantasy.Text = e.NameFantasy;
        }

        private async void TapGestureRecognizerAlerts_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await Navigation.PushModalAsync(new Warning());
        }

        private async void TapGestureRecognizerAbout_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopUpAbout(), true);
        }

        private async void TapGestureRecognizerPrinters_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Printers(), true);
        }

        private async void LW_ItemTapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The tapped Frame's BindingContext is the row item and is cast to BankSlipView for
            // the detail popup.
            var itemSelected = (sender as Frame).BindingContext;
            var _entBankSlip = itemSelected as BankSlipView;

            var pop = new PopUpBankSlipDetail(_entBankSlip, 30);
            pop.CallbackBankSlipDetail += CallbackBankSlipDetail;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(pop, true);
        }

        private async void CallbackBankSlipDetail(object sender, BankSlipView e)
        {
            // Any change reported by the detail popup reloads the list and balance.
            await LoadDashboardOnline();
        }

        private async void TapGestureRecognizerNewBankSlip_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Without complete company data an error is shown and the flow stops before session
            // defaults are loaded.
            if (Session.Company.IsBankSlipAble(false) == false)
            {
                await _messages.Show("Para gerar boleto é obrigatório o preenchimento dos dados da sua empresa. Toque sobre a logo e informe seus dados", true, ETypeAlert.Error);
                return;
            }

            // Session defaults for a loose bank slip are set before the client step opens.
            Session.LoadDefaultValuesForGenerateBankSlipLoose();
            await Navigation.PushModalAsync(new SaleFlowClient(false, true));
        }

        private async void TapGestureRecognizerMyBankSlip_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await Navigation.PushModalAsync(new ListHistoryBankSlip());

        }

        private async void TapGestureRecognizerBalance_TappedAsync(object sender, EventArgs e)
        {

            await Navigation.PushModalAsync(new BalanceBankSlip());

        }

        private async void TapGestureRecognizerMenu_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await Navigation.PushModalAsync(new ListMenus(ETypeMenu.BankSlipLoose));
        }

        private async void TapGestureRecognizerChangeDarkTheme_Tapped(object sender, EventArgs e)
        {

            await _animation.AnimateAsync(sender);

            // The theme flag is flipped, mirrored into the bound dashboard and applied app-wide.
            // The dashboard is then saved so the choice persists, and the status bar is recoloured
            // last so it matches the new theme.
            Session.ThemeDashboard.IsDark = !Session.ThemeDashboard.IsDark;

            Session.Dashboard.IsDarkTheme = Session.ThemeDashboard.IsDark;
            App.ChangeTheme(Session.ThemeDashboard.IsDark, false);

            var repositoryDashboard = new RepositoryDashboard();
            repositoryDashboard.AddOrUpdate(Session.Dashboard, true);
            _belleno.Common.StatusBarColor.SetStatusBarColor();
        }

        private async void TapGestureRecognizerPlansSignature_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Unlike the expired-access path in LoadDashboardOnline, this opens the plans page
            // with true as its only argument.
            await Navigation.PushModalAsync(new PlansSignature(true));
        }
    }
}
