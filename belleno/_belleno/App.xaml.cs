/*
 * Sets up the Xamarin.Forms app at launch and picks its first page from the locally stored user.
 * The constructor registers OneSignal notification handlers, creates the local tables and
 * refreshes device data. If a stored user exists, it fills Session with that user, company and
 * mobile parameters, loads the dashboard and applies the saved theme. Account checks then choose
 * the first page. With no stored user, the light theme and the login page are used. ChangeTheme is
 * public and static, so other screens can switch the shared color resources at runtime.
 */
using _belleno.Common;
using _belleno.Interface;
using _belleno.Model.Administration;
using _belleno.Model.Authentication;
using _belleno.Model.Global;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View;
using _belleno.View.Administration;
using _belleno.View.Authentication;
using _belleno.View.Global;
using Xamarin.Forms;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using static _belleno.Common.Enums;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace _belleno
{
    public partial class App : Xamarin.Forms.Application
    {
        public App()
        {
            // InitializeComponent has to run first so that the XAML resource dictionary exists
            // before ChangeTheme writes its keys into Current.Resources.
            InitializeComponent();

            // Created here, before the user branch reads Session.ThemeDashboard.IsDark to choose
            // the theme.
            Session.ThemeDashboard = new ThemeDashboardView();

            //iniciar OneSignal
            OneSignal.Current.StartInit("YOUR_ONESIGNAL_APP_ID")
                .HandleNotificationOpened(HandleNotificationOpened)
                .HandleNotificationReceived(HandleNotificationReceived)
                .InFocusDisplaying(OSInFocusDisplayOption.Notification)
                .EndInit();

            // The tables are created before any repository below queries them, so each GetFirst
            // call runs against tables that already exist.
            DataBase db = new DataBase();
            db.CreateAllTables();

            // The platform-specific implementation is resolved through DependencyService, and its
            // result is handed to AtualizarDadosDevice.
            DataDeviceAndApp dataDeviceAndApp = DependencyService.Get<IDataDeviceAndApp>().GetDataDeviceAndApp();

            ServiceApp serviceApp = new ServiceApp();
            serviceApp.AtualizarDadosDevice(dataDeviceAndApp);

            RepositoryApplicationUser repositoryApplicationUser = new RepositoryApplicationUser();
            RepositoryLogApp repositoryLogApp = new RepositoryLogApp();
            Repository<ParametersMobile> repositoryParametersMobile = new Repository<ParametersMobile>();

            ApplicationUser applicationUser = repositoryApplicationUser.GetFirst();

            //VERIFICA DE EXISTE USUÁRIO CASO TENHA O DIRECIONA PARA A TELA MAIN_PAGE, SE NÃO ELE MANDA PARA TELA DE LOGIN
            if (applicationUser != null)
            {
                serviceApp.AtualizarSessionAppApplicationUser(applicationUser);
                serviceApp.AtualizarSessionAppCompany(applicationUser.Company);
                // When no parameters record is stored, a new default one is added through the
                // repository and used instead, so Session.ParametersMobile is never left empty by
                // this line.
                ParametersMobile parametersMobile = repositoryParametersMobile.GetFirst() ?? repositoryParametersMobile.Add(new ParametersMobile(), true);
                Session.ParametersMobile = parametersMobile;

                Dashboard.DadosDashboard();
                // Loads the dashboard data and flags it for update before the theme is applied,
                // because ChangeTheme with isLogin false touches Session.Dashboard.
                Session.Dashboard.UpdateDashboard = true;

                ChangeTheme(Session.ThemeDashboard.IsDark);

                repositoryLogApp.Delete();

                // The checks run in this order, so an inactive user whose company has also expired
                // sees AccessBlocked, not the plans page.
                if (!applicationUser.IsActive)
                {
                    MainPage = new AccessBlocked();
                    // Returning here, or at the expired-access return below, skips the
                    // StatusBarColor call at the end of the constructor.
                    return;
                }
                if (applicationUser.Company.AccessExpired)
                {
                    MainPage = new PlansSignature(showExpired: true);
                    return;
                }
                // Reached only by an active user with unexpired access; LooseBankSlip decides
                // between the two main pages.
                if (applicationUser.Company.LooseBankSlip)
                    MainPage = new MainPageLooseBankSlip();
                else
                    MainPage = new MainPage(EDirectTo.Main);
            }
            else
            {
                // Passing isLogin true skips the Session.Dashboard assignments, which matters on
                // this path because DadosDashboard has not run.
                ChangeTheme(false, true);
                MainPage = new Login();
            }

            StatusBarColor.SetStatusBarColor();
        }

        protected override void OnStart()
        {
            // Push registration runs on every start, while the handlers were already set up in the
            // constructor.
            OneSignal.Current.RegisterForPushNotifications();

            // Handle when your app starts
            AppCenter.Start("android=YOUR_ANDROID_APPCENTER_SECRET;" +
                  "ios=YOUR_IOS_APPCENTER_SECRET",
                  typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {

        }

        static void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
        }

        static async void HandleNotificationReceived(OSNotification notification)
        {
        }

        /// <summary>
        /// Both branches write the same 18 resource keys, so switching in either direction
        /// overwrites every value the other theme set.
        /// </summary>
        public static void ChangeTheme(bool SetToDarkTheme, bool isLogin = false)
        {
            if (!isLogin)
            {
                // Each quantity is assigned to itself, so whatever its setter does runs again with
                // the current value.
                Session.Dashboard.QuantityStock = Session.Dashboard.QuantityStock;
                Session.Dashboard.QuantitySales = Session.Dashboard.QuantitySales;                
            }

            if (SetToDarkTheme)
            {
                Current.Resources["LabelColorSystem"] = Color.FromHex("#00FFBD");
                Current.Resources["LabelCinzo"] = Color.FromHex("#E3EEF9");
                Current.Resources["LabelRed"] = Color.FromHex("#FF3730");
                Current.Resources["LabelTitle"] = Color.FromHex("#8B8E91");
                Current.Resources["BackgroundColorDefault"] = Color.FromHex("#394148");
                Current.Resources["BackgroundColorResume"] = Color.FromHex("#394148");
                Current.Resources["BackgroundColorResumeDash"] = Color.FromHex("#2A2E30");
                Current.Resources["BackgroundColorResumeDashLight"] = Color.FromHex("#2A2E30");
                Current.Resources["LabelPrimaryColor"] = Color.FromHex("#9AFFE5");
                Current.Resources["LabelTextColorDefault"] = Color.FromHex("#E3EEF9");
                Current.Resources["LabelTextColorDefaultInvert"] = Color.FromHex("#1B1D1E");
                Current.Resources["LabelButtonColorDefault"] = Color.FromHex("#00FFBD");
                Current.Resources["LabelCurvedBackgroundColor"] = Color.FromHex("#00FFBD");
                Current.Resources["LabelGray"] = Color.FromHex("#A1AEAE");
                // The eight-digit hex form includes an alpha channel, and the same value is used
                // in both themes.
                Current.Resources["LabelPlaceHolder"] = Color.FromHex("#908B8E91");
                Current.Resources["LabelFrame"] = Color.FromHex("#2A2E30");
                Current.Resources["LabelHeaderFlow"] = Color.FromHex("#32E1B3");
                Current.Resources["LabelWarning"] = Color.FromHex("#F9D47D");

            }
            else
            {
                // The light palette is also used on the login path, whatever dark preference was
                // stored.
                Current.Resources["LabelCinzo"] = Color.FromHex("#1B1D1E");
                Current.Resources["LabelRed"] = Color.FromHex("#FF3730");
                Current.Resources["LabelTitle"] = Color.FromHex("#8B8E91");
                Current.Resources["LabelColorSystem"] = Color.FromHex("#009E72");
                Current.Resources["BackgroundColorDefault"] = Color.FromHex("#F4F6F8");
                Current.Resources["BackgroundColorResume"] = Color.FromHex("#F4F6F8");
                Current.Resources["BackgroundColorResumeDash"] = Color.FromHex("#ffffff");
                Current.Resources["BackgroundColorResumeDashLight"] = Color.FromHex("#ffffff");
                Current.Resources["LabelPrimaryColor"] = Color.FromHex("#009E72");
                Current.Resources["LabelTextColorDefault"] = Color.FromHex("#1B1D1E");
                Current.Resources["LabelTextColorDefaultInvert"] = Color.FromHex("#E3EEF9");
                Current.Resources["LabelButtonColorDefault"] = Color.FromHex("#23E3B2");
                Current.Resources["LabelCurvedBackgroundColor"] = Color.FromHex("#23E3B2");
                Current.Resources["LabelGray"] = Color.FromHex("#8B8E91");
                Current.Resources["LabelPlaceHolder"] = Color.FromHex("#908B8E91");
                Current.Resources["LabelFrame"] = Color.FromHex("#FFFFFF");
                Current.Resources["LabelHeaderFlow"] = Color.FromHex("#00563E");
                Current.Resources["LabelWarning"] = Color.FromHex("#E6AA1C");
            }
        }

    }
}
