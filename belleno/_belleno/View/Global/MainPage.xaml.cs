/*
 * Main dashboard page. The constructor fills the header, logo and user image from Session and
 * sizes the chart area from the screen size. It may also open the sales history right away or show
 * the welcome popup. Each time the page appears, LoadOnAppering carries out the one-time target
 * stored in _directTo. Unless Session.Dashboard.UpdateDashboard is false, it then refreshes the
 * counters, either online through ServiceApi or offline from local storage, and animates the
 * counter labels. Session.Dashboard is the shared state: it is the BindingContext, and the online
 * load writes into it. The tap handlers play an animation and then open list pages as modals.
 */
using _belleno.Common;
using _belleno.Custom;
using _belleno.Model.Administration;
using _belleno.Model.Commercial;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Administration;
using _belleno.View.Authentication;
using _belleno.View.Commercial;
using _belleno.View.Financial;
using _belleno.View.Fiscal;
using FFImageLoading;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        #region Fields
        private Messages _messages = new Messages();
        private AnimationEffect _animation = new AnimationEffect();
        private DashboardViewOnlineView _dashBoard = new DashboardViewOnlineView();
        private ServiceApi _serviceApi = new ServiceApi();
        private ServiceScheduledApi _serviceScheduledApi = new ServiceScheduledApi();
        /// <summary>
        /// One-time navigation target; LoadOnAppering acts on it once and then resets it to Main.
        /// </summary>
        private _belleno.Common.Enums.EDirectTo _directTo;
        /// <summary>
        /// These defaults are overwritten in the constructor with the chart area's requested size.
        /// </summary>
        private double maxHeight = 240;
        private double maxWidth = 350;
        #endregion Fields
        public MainPage(_belleno.Common.Enums.EDirectTo directTo = _belleno.Common.Enums.EDirectTo.Main, bool guest = false)
        {
            InitializeComponent();

            StatusBarColor.SetStatusBarColor();
            // This subscription is what keeps Session.StatusSync.NoInternetAccess current while
            // the page exists.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            _directTo = directTo;

            // The label shows the user's name and profile description, for example "Name |
            // Profile".
            LabelSalesman.Text = Session.ApplicationUser.NameDetail + " | " + Session.ApplicationUser.Profile.GetEnumDescription();

            // The dashboard counters are bound to Session.Dashboard, so the values
            // LoadDashboardOnline writes there appear on screen.
            BindingContext = Session.Dashboard;

            LabelNameFantasy.Text = Session.Company.NameFantasy;
            CachedImageLogo.Source = Session.Company.Photo;
            FrameGuest.IsVisible = Session.Company.Guest;
            ImageUser.Source = Session.ApplicationUser.ImageUser;

            // Example: with screenHeight 640, the user image and the chart are both 160 tall; with
            // 800 the image is 200 and the chart is 800 / 2.8, about 285.7. With a width of 360
            // the chart is 340 wide.
            ImageUser.HeightRequest = (Session.DataDeviceAndApp.screenHeight) / 4;
            StackLayoutChartView.HeightRequest = Session.DataDeviceAndApp.screenHeight <= 640 ? (Session.DataDeviceAndApp.screenHeight) / 4 : (Session.DataDeviceAndApp.screenHeight) / 2.8;
            StackLayoutChartView.WidthRequest = (Session.DataDeviceAndApp.screenWidth - 20);

            // The grid lines below are laid out against the chart's actual requested size, not the
            // field defaults.
            maxHeight = StackLayoutChartView.HeightRequest;
            maxWidth = StackLayoutChartView.WidthRequest;

            // Three 1-unit-high lines, 10 units in from the left: at the top, at mid-height and 10
            // above the bottom. With height 160 they sit at y = 0, 80 and 150.
            AbsoluteLayout.SetLayoutBounds(BoxViewLine1, new Rectangle(10, 0, maxWidth, 1));
            AbsoluteLayout.SetLayoutBounds(BoxViewLine3, new Rectangle(10, maxHeight / 2, maxWidth, 1));
            AbsoluteLayout.SetLayoutBounds(BoxViewLine4, new Rectangle(10, maxHeight - 10, maxWidth, 1));

            // The history list is pushed right away, and the target is reset so that OnAppearing
            // does not push it a second time.
            if (directTo == _belleno.Common.Enums.EDirectTo.ListaHistorySales)
            {
                ShowListHistorySales();
                _directTo = _belleno.Common.Enums.EDirectTo.Main;
            }

            // The guest flag shows the popup whatever the stored company setting is. "1" is
            // written to the Company ShowWelcome column before the popup opens.
            if (guest || Session.Company.ShowWelcome)
            {
                Repository<Company> _companyRepository = new Repository<Company>();
                _companyRepository.UpdateGeneric("Company", "ShowWelcome", "1");

                ShowPopWelcomGuest();
            }
        }

        #region Local

        /// <summary>
        /// Hides the chart and the counters and shows their loading images, then fetches the online
        /// data and copies it into Session.Dashboard. If the user is inactive or access has
        /// expired, it opens a blocking page and returns early, so the loading images stay visible.
        /// Otherwise it restores visibility according to the graphic view mode.
        /// </summary>
        private async Task LoadDashboardOnline()
        {
            StackLayoutChartView.IsVisible = false;
            GridInvoice.IsVisible = false;
            AbsoluteLayoutHeader.IsVisible = false;
            AbsoluteLayoutFooter.IsVisible = false;

            ImageLoadingChartViewWeek.IsVisible = true;

            LabelQuantitySalesHistoric.IsVisible = false;
            ImageLoadingLabelQuantitySalesHistoric.IsVisible = true;

            LabelQuantityProduct.IsVisible = false;
            ImageLoadingLabelQuantityProduct.IsVisible = true;

            LabelQuantityReports.IsVisible = false;
            ImageLoadingLabelQuantityReports.IsVisible = true;

            // Every online fetch is preceded by a fixed 500 ms pause.
            await Task.Delay(500);

            _dashBoard = await _serviceApi.GetAllDataOnline();

            Session.Dashboard.QuantityClients = _dashBoard.Client;
            Session.Dashboard.QuantityFiscalInvoiceMonth = _dashBoard.FiscalInvoice;
            Session.Dashboard.QuantityNFSeMonth = _dashBoard.NFSe;
            Session.Dashboard.QuantityProduct = _dashBoard.Product;
            Session.Dashboard.QuantitySalesHistoric = _dashBoard.Sale;
            Session.Dashboard.ValueExpensesMonth = _dashBoard.Expense;
            // Stock arrives in a form that must be converted with ToInt; the other counters are
            // assigned as they are.
            Session.Dashboard.QuantityStock = _dashBoard.QuantityStock.ToInt();
            Session.Dashboard.QuantityBankSlip = _dashBoard.BankSlip;
            Session.Dashboard.ScheduledToday = _dashBoard.ScheduledToday;

            // These checks run only after the fresh counters are stored, so Session.Dashboard is
            // updated even when a blocking page follows.
            if (!Session.ApplicationUser.IsActive)
            {
                await Navigation.PushModalAsync(new AccessBlocked());
                return;
            }

            if (Session.Company.AccessExpired)
            {
                await Navigation.PushModalAsync(new PlansSignature(false, true));
                return;
            }

            CachedImageLogo.Source = Session.Company.Photo;
            LabelNameFantasy.Text = Session.Company.NameFantasy;

            FrameGuest.IsVisible = Session.Company.Guest;

            ImageLoadingChartViewWeek.IsVisible = false;
            // The chart, invoice grid, header and footer are shown only in graphic view mode.
            StackLayoutChartView.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
            GridInvoice.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
            AbsoluteLayoutFooter.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
            AbsoluteLayoutHeader.IsVisible = Session.Dashboard.IsGraphicViewModeDash;

            ImageLoadingLabelQuantitySalesHistoric.IsVisible = false;
            LabelQuantitySalesHistoric.IsVisible = true;

            ImageLoadingLabelQuantityProduct.IsVisible = false;
            LabelQuantityProduct.IsVisible = true;            

            ImageLoadingLabelQuantityReports.IsVisible = false;
            LabelQuantityReports.IsVisible = true;         

            LoadReport();
        }

        /// <summary>
        /// This is async void, so the constructor goes on without waiting for the popup.
        /// </summary>
        private async void ShowPopWelcomGuest()
        {
            await PopupNavigation.Instance.PushAsync(new PopWelcomGuest(false), true);
        }

        private async void ShowBalance()
        {
            await Navigation.PushModalAsync(new BalanceBankSlip());
        }

        /// <summary>
        /// It opens the same BalanceBankSlip page as ShowBalance.
        /// </summary>
        private async void ShowReportReceivable()
        {
            await Navigation.PushModalAsync(new BalanceBankSlip());
        }

        private async void ShowListHistorySales()
        {
            await Navigation.PushModalAsync(new ListHistoryCommercial());
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Any access level other than Internet, such as ConstrainedInternet, is recorded as no
            // internet access.
            Session.StatusSync.NoInternetAccess = !(Connectivity.NetworkAccess == NetworkAccess.Internet);
        }

        protected override void OnAppearing()
        {
            // LoadOnAppering is async void, so base.OnAppearing runs as soon as it reaches its
            // first await.
            LoadOnAppering();

            base.OnAppearing();
        }

        private async void LoadOnAppering()
        {
            // The shortcut width is recomputed on every appearance because it depends on
            // MobileDataOn.
            loadShorcute();

            if (_directTo == _belleno.Common.Enums.EDirectTo.NewSale)
            {
                // The targets are checked one after another and only navigate; the dashboard load
                // below still runs afterwards.
                FlowNewSale();
            }
            if (_directTo == _belleno.Common.Enums.EDirectTo.NewSaleClientSelected)
            {
                FlowNewSaleClientSelected();
            }

            if (_directTo == _belleno.Common.Enums.EDirectTo.Balance)
            {
                ShowBalance();
            }

            if (_directTo == _belleno.Common.Enums.EDirectTo.ReportReceivable)
            {
                ShowReportReceivable();
            }

            // ListaHistorySales is also handled in the constructor, which resets _directTo to Main,
            // so a page built with that target does not push the history list here again.
            if (_directTo == _belleno.Common.Enums.EDirectTo.ListaHistorySales)
            {
                ShowListHistorySales();
            }

            // A false flag skips exactly one refresh: the flag is set back to true, so the next
            // appearance reloads.
            if (!Session.Dashboard.UpdateDashboard)
            {
                _directTo = _belleno.Common.Enums.EDirectTo.Main;
                Session.Dashboard.UpdateDashboard = true;
                return;
            }

            // MobileDataOn selects the online fetch; otherwise the stored data is shown without
            // any network call.
            if (Session.Dashboard.MobileDataOn)
            {
                await LoadDashboardOnline();
            }
            else
            {
                LabelQuantitySalesHistoric.IsVisible = true;
                ImageLoadingLabelQuantitySalesHistoric.IsVisible = false;

                // Only the offline branch reveals the sales counter and hides its loading image.
                LabelQuantitySales.IsVisible = true;
                ImageLoadingLabelSales.IsVisible = false;

                LabelQuantityProduct.IsVisible = true;
                ImageLoadingLabelQuantityProduct.IsVisible = false;

                LabelQuantityReports.IsVisible = true;
                ImageLoadingLabelQuantityReports.IsVisible = false;

                StackLayoutChartView.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
                GridInvoice.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
                AbsoluteLayoutFooter.IsVisible = Session.Dashboard.IsGraphicViewModeDash;
                AbsoluteLayoutHeader.IsVisible = Session.Dashboard.IsGraphicViewModeDash;

                ImageLoadingChartViewWeek.IsVisible = false;

                // Offline, the counters come from the first dashboard row in local storage (none
                // before the first online load).
                Repository<DashboardViewOnlineView> _repositoryDashboard = new Repository<DashboardViewOnlineView>();
                _dashBoard = _repositoryDashboard.GetFirst() ?? new DashboardViewOnlineView();

                LoadReport();
            }

            // Setup is started but not awaited, so the label animation runs alongside the code
            // that follows.
            Setup(true);

            // The flag and the target are reset after every full load, so a navigation target
            // fires once.
            Session.Dashboard.UpdateDashboard = true;
            _directTo = _belleno.Common.Enums.EDirectTo.Main;
        }

        /// <summary>
        /// When reload is true, four counter labels shrink to scale 0 together over 50 ms and then
        /// grow back to 1 over 50 ms. When it is false, nothing happens.
        /// </summary>
        public async Task Setup(bool reload)
        {            
            if (reload)
            {
                var task1 = LabelQuantitySales.ScaleTo(0, 50, Easing.CubicInOut);
                var task2 = LabelQuantityProduct.ScaleTo(0, 50, Easing.CubicInOut);
                var task3 = LabelQuantityClientsActives.ScaleTo(0, 50, Easing.CubicInOut);
                var task4 = LabelQuantityReports.ScaleTo(0, 50, Easing.CubicInOut);
                await Task.WhenAll(task1, task2, task3, task4);
            }            

            if (reload)
            {
                var task1 = LabelQuantitySales.ScaleTo(1, 50, Easing.CubicInOut);
                var task2 = LabelQuantityProduct.ScaleTo(1, 50, Easing.CubicInOut);
                var task3 = LabelQuantityClientsActives.ScaleTo(1, 50, Easing.CubicInOut);
                var task4 = LabelQuantityReports.ScaleTo(1, 50, Easing.CubicInOut);
                await Task.WhenAll(task1, task2, task3, task4);
            }
        }
        
        private void loadShorcute()
        {
            // The admin check comes first, so a user who is both admin and salesman gets the admin
            // width. Example with a chart width of 340: admin offline 56.7, admin online 68,
            // salesman offline 113.3, salesman online 170, anyone else 56.7.
            Session.Dashboard.WidthRequest = Session.ApplicationUser.IsAdmin && !Session.Dashboard.MobileDataOn ? StackLayoutChartView.WidthRequest / 6 : Session.ApplicationUser.IsAdmin ? StackLayoutChartView.WidthRequest / 5 : Session.ApplicationUser.IsSalesman && !Session.Dashboard.MobileDataOn ? StackLayoutChartView.WidthRequest / 3 : Session.ApplicationUser.IsSalesman ? StackLayoutChartView.WidthRequest / 2 : StackLayoutChartView.WidthRequest / 6;
        }

        /// <summary>
        /// If clientScheduled is true, it goes straight to choosing the sale type and closes the
        /// top popup. Otherwise it starts a new sale and opens client selection. The calls in this
        /// file always use the default of false.
        /// </summary>
        private async void FlowNewSale(bool clientScheduled = false)
        {
            if(clientScheduled)
            { 
                await Navigation.PushModalAsync(new SaleFlowTypeSale(false));
                await PopupNavigation.Instance.PopAsync(true);
                return;
            }
            // The fresh sale has an empty item list, a full timestamp for CreatedAt and today's
            // date without a time for delivery.
            Session.SaleCurrent = new Sale
            {
                New = true,
                SaleItem = new System.Collections.Generic.List<SaleItem>(),
                Sync = true,
                CreatedAt = DateTime.Now,
                DateDelivery = DateTime.Now.Date
            };

            await Navigation.PushModalAsync(new SaleFlowClient(false,false)); //List clients
        }       

        private async void FlowNewSaleClientSelected()
        {
            // This skips the client list that FlowNewSale opens and goes straight to choosing the
            // sale type.
            await Navigation.PushModalAsync(new SaleFlowTypeSale(false));
        }    

        private async void TapGestureRecognizerClients_TappedAsync(object sender, EventArgs e)
        {
            // The tap animation is awaited, so the list page opens only after it finishes; the
            // other tap handlers follow the same order.
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new ListClient());
        }        

        private async void TapGestureRecognizerSales_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new ListSale()); //List sales on apk
        }

        private async void TapGestureRecognizerHistoryCommercial_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new ListHistoryCommercial());
        }

        private async void TapGestureRecognizerBankSlip_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Null is passed as the constructor argument, as it is for the fiscal invoice list
            // below.
            await Navigation.PushModalAsync(new ListHistoryBankSlip(null));
        }

        private async void TapGestureRecognizerFiscalInvoice_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new ListHistoryFiscalInvoice(null));
        }

        private async void TapGestureRecognizerProduct_TappedAsync(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Navigation.PushModalAsync(new ListProduct()); //List product
        }

        #endregion Local
    }
}
