/*
 * Runs a sync screen. The constructor binds the screen to the shared sync status and starts an
 * upload-then-download sequence through the service API, moving a progress bar and percentage
 * label through fixed steps. Uploads run only when the dashboard has a pending sync and the
 * session is not a login, while downloads run whenever internet access is available. Without
 * access, the app's main page is replaced at once and the completion panel is never shown.
 * FinishSync reloads dashboard data, fetches online data and reveals the completion panel, whose
 * close tap leaves the screen.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Global;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace _belleno.View.Administration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Synchronize : ViewBase 
    {
        /// <summary>
        /// Reaches the main page only through the close tap; the no-internet path always passes
        /// false.
        /// </summary>
        private bool _guest;
        private RepositoryDashboard _repositoryDashboard = new RepositoryDashboard();
        private ServiceApi _serviceApi = new ServiceApi();
        public Synchronize(bool guest = false)
        {                                      
            InitializeComponent();
            _guest = guest;
            ServiceApp service = new ServiceApp();                      
            service.AtualizarDadosStatusSync();
            // The binding targets the shared Session.StatusSync object and is set after the
            // service call has run.
            BindingContext = Session.StatusSync;
            _sync();            
        }

        /// <summary>
        /// The async void wrapper lets the constructor start Sync without awaiting it.
        /// </summary>
        private async void _sync()
        {
            await Sync();
        }
        private async Task Sync()
        {            
            await Task.Delay(1000);

            // Only the topmost popup is closed, and only when at least one is open.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }

            Session.SaleCurrent = null;
            var isIntenetAccessIsAvailable = await _serviceApi.IntenetAccessIsAvailable(true, false);

            if (isIntenetAccessIsAvailable)
            {

                ProgressBarStatus.Progress = 0.21; LabelSync.Text = (ProgressBarStatus.Progress * 100).FormataPorcentagemSemDecimal() ?? "";
                // Uploads run in a fixed order: posts with no dependency, then posts with one
                // dependency level, then puts; the returned statuses are not read here.
                if (Session.Dashboard.SyncPending && !Session.Login)
                {
                    var status2 = await _serviceApi.SyncPostParalleNoDependency();
                    ProgressBarStatus.Progress = 0.28; LabelSync.Text = (ProgressBarStatus.Progress * 100).FormataPorcentagemSemDecimal() ?? "";

                    var status3 = await _serviceApi.SyncPostParalleDependencyLevelOne();
                    ProgressBarStatus.Progress = 0.62; LabelSync.Text = (ProgressBarStatus.Progress * 100).FormataPorcentagemSemDecimal() ?? "";

                    var status4 = await _serviceApi.SyncPutParalle();
                    ProgressBarStatus.Progress = 0.69; LabelSync.Text = (ProgressBarStatus.Progress * 100).FormataPorcentagemSemDecimal() ?? "";
                }

                // Each step sets a fraction and shows it as a whole percentage, e.g. 0.73 * 100 =
                // 73; ?? "" keeps the label text non-null.
                ProgressBarStatus.Progress = 0.73; LabelSync.Text = (ProgressBarStatus.Progress * 100).FormataPorcentagemSemDecimal() ?? "";
                await _serviceApi.SyncGetParalle();
                ProgressBarStatus.Progress = 0.84; LabelSync.Text = (ProgressBarStatus.Progress * 100).FormataPorcentagemSemDecimal() ?? "";

                ProgressBarStatus.Progress = 0.91; LabelSync.Text = (ProgressBarStatus.Progress * 100).FormataPorcentagemSemDecimal() ?? "";

                // FinishSync is not awaited, so Sync returns while the final steps still run.
                FinishSync();
            }
            else
            {

                if (Session.Company.LooseBankSlip)
                {
                    Application.Current.MainPage = new MainPageLooseBankSlip(false);
                }
                else
                {
                    Application.Current.MainPage = new MainPage(EDirectTo.Main, false);
                }
            }
        }

        private async void FinishSync()
        {
            await _serviceApi.UpdateLastLogin();
            
            //ATUALIZA DADOS DO DASHBOARD DEPOIS DA SINCRONIZAÇÃO
            Dashboard.DadosDashboard();

            await _serviceApi.GetAllDataOnlinePosOffline();
            ProgressBarStatus.Progress = 0.95; LabelSync.Text = (ProgressBarStatus.Progress * 100).FormataPorcentagemSemDecimal() ?? "";

            await Task.Delay(250);


            ProgressBarStatus.Progress = 1; LabelSync.Text = (ProgressBarStatus.Progress * 100).FormataPorcentagemSemDecimal() ?? "";
            await Task.Delay(250);

            Vibrate.VibrateDevice();
            Session.Login = false;

            if (Session.StatusSync.ErrorApi)
            {
                // O Erro retornado foi na sincronizacao do dashboard, deixa sync como pendente para tentar na próxima vez
                Session.Dashboard.SyncPending = true;
                // The in-memory flag and the stored dashboard record are both marked pending.
                _repositoryDashboard.UpdateSyncToWebPendingStill();

                _repositoryLogApp.Add("Sincronização concluída - Porém ocorreram erros", "Sem detalhes");
            }

            // Sincronização concluida
            StackLayoutSincronizando.IsVisible = false;
            LabelDescr.IsVisible = false;
            StackLayoutConcluido.IsVisible = true;
            await StackLayoutConcluido.ScaleTo(1, 500, Easing.CubicInOut);
        }

        async void TapGestureRecognizerFechar_Clicked(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Mobile data is switched on both in the session and in the stored Dashboard row, as
            // "1", before navigating.
            Session.Dashboard.MobileDataOn = true;
            RepositoryDashboard repository = new RepositoryDashboard();
            repository.UpdateGeneric("Dashboard", "MobileDataOn", "1");

            // The guest flag chosen at construction decides how the main page opens.
            if (Session.Company.LooseBankSlip)
            {
                Application.Current.MainPage = new MainPageLooseBankSlip(_guest);
            }
            else
            {
                Application.Current.MainPage = new MainPage(EDirectTo.Main, _guest);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the user cannot leave mid-sync.
            return true;
        }
    }
}
