using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;
using _belleno.Common;
using _belleno.Model.Administration;
using _belleno.Model.Authentication;
using _belleno.Model.Commercial;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Financial;
using _belleno.Model.Fiscal;
using _belleno.Model.Global;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using static _belleno.Common.Enums;

namespace _belleno.Service
{
    /// <summary>
    /// Sign-in, the whole synchronisation, the online dashboard and the generic calls of the
    /// reports and e-mail buttons. Each instance keeps its own client.
    /// </summary>
    public class ServiceApi : ContentPage
    {
        #region Atributos
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        private HttpClient _httpClient = new HttpClient();
        #endregion

        #region Construtores
        /// <summary>
        /// Built before login too (the login page holds one), so the bearer header is added only
        /// when a user is signed in; a sign-in or a new token sets it again.
        /// </summary>
        public ServiceApi()
        {
            SetHeaders();
        }

        private void SetHeaders()
        {
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (Session.ApplicationUser != null)
                _httpClient.DefaultRequestHeaders.Add(name: "Authorization", value: "Bearer " + Session.ApplicationUser.AccessToken);
        }
        #endregion

        #region Autenticação
        /// <summary>
        /// Signs in with e-mail and password or, with a guest, signs the guest company up. On
        /// success the user (with its company), the company, a new dashboard row and the mobile
        /// parameters are stored and set on the session, and Session.Login stays true until the
        /// first synchronisation ends.
        /// </summary>
        public async Task<bool> LoginApiAsync(string email, string password, Guest guest = null)
        {
            var uriActionString = guest == null ? EndPoint.Login : EndPoint.LoginGuest;
            try
            {
                var body = guest == null
                    ? (object)new { Email = email, Password = password }
                    : new { guest.Name, guest.Email, Phone = guest.Phone.FormatOnlyNumbers(), guest.PlanSignarureId };

                var content = new StringContent(body.JsonSerialize(), Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(uriActionString, content);
                var result = JsonConvert.DeserializeObject<SyncView<ApplicationUser>>(response.Content.ReadAsStringAsync().Result);

                if (!response.IsSuccessStatusCode || result.Data?.Company == null)
                {
                    LogErrors(result.Errors, response, uriActionString);
                    return false;
                }

                var applicationUser = result.Data;
                Session.Login = true;

                // One user and one company on the device: App reloads them with GetFirst.
                var repositoryApplicationUser = new RepositoryApplicationUser();
                repositoryApplicationUser.Delete();
                repositoryApplicationUser.AddOrUpdate(applicationUser, true);
                var repositoryCompany = new RepositoryCompany();
                repositoryCompany.Delete();
                repositoryCompany.AddOrUpdate(applicationUser.Company, true);

                var serviceApp = new ServiceApp();
                serviceApp.AtualizarSessionAppApplicationUser(applicationUser);
                serviceApp.AtualizarSessionAppCompany(applicationUser.Company);

                // A new dashboard starts with no last sync, so the first synchronisation downloads
                // everything.
                Session.Dashboard = new DashboardView { IsAdmin = applicationUser.IsAdmin, HasAccess = applicationUser.IsAdmin };
                var repositoryDashboard = new RepositoryDashboard();
                repositoryDashboard.Delete();
                repositoryDashboard.AddOrUpdate(Session.Dashboard, true);

                var repositoryParametersMobile = new Repository<ParametersMobile>();
                Session.ParametersMobile = repositoryParametersMobile.GetFirst();
                if (Session.ParametersMobile == null)
                {
                    Session.ParametersMobile = new ParametersMobile();
                    repositoryParametersMobile.Add(Session.ParametersMobile, true);
                }

                SetHeaders();
                return true;
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
                return false;
            }
        }

        public async Task<SyncViewResponse> RememberPassword(string email)
        {
            var rs = new SyncViewResponse();
            var uriActionString = EndPoint.RememberPassord;
            try
            {
                var content = new StringContent(new { Email = email }.JsonSerialize(), Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(uriActionString, content);
                rs = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);

                if (!response.IsSuccessStatusCode)
                {
                    LogErrors(rs.Errors, response, uriActionString);
                    if (!rs.Errors.Any())
                        rs.Errors.Add($"{response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
                rs = new SyncViewResponse { Errors = new List<string> { "Não foi possível enviar a nova senha", "Verifique sua conexão com a internet e tente novamente" } };
            }
            return rs;
        }

        /// <summary>
        /// Sends the passwords the account screen copied onto the session user.
        /// </summary>
        public async Task<bool> PutApplicationUserPassword()
        {
            var uriActionString = EndPoint.ApplicationUserUpdatePassword;
            try
            {
                var body = new { Session.ApplicationUser.OldPassword, Session.ApplicationUser.NewPassword, Session.ApplicationUser.ConfirmPassword };
                var content = new StringContent(body.JsonSerialize(), Encoding.UTF8, "application/json");
                var response = await _httpClient.PutAsync(uriActionString, content);
                var result = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode && result.Success)
                    return true;

                LogErrors(result.Errors, response, uriActionString);
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
            }
            return false;
        }

        /// <summary>
        /// Asks a new token; it replaces the one of the session user, of the stored user row and of
        /// this client.
        /// </summary>
        public async Task<bool> PostTokenAPIRefresh()
        {
            var uriActionString = EndPoint.ApplicationUserGetToken;
            try
            {
                var content = new StringContent(new { Session.ApplicationUser.ApplicationUserId }.JsonSerialize(), Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(uriActionString, content);
                var result = JsonConvert.DeserializeObject<SyncView<ApplicationUser>>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode && !string.IsNullOrEmpty(result.Data?.AccessToken))
                {
                    Session.ApplicationUser.AccessToken = result.Data.AccessToken;
                    new Repository<ApplicationUser>().AddOrUpdate(Session.ApplicationUser, true);
                    SetHeaders();
                    return true;
                }

                LogErrors(result.Errors, response, uriActionString);
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
            }
            return false;
        }

        public async Task UpdateLastLogin()
        {
            var uriActionString = EndPoint.ApplicationUserLastLogin;
            try
            {
                var content = new StringContent(new { Session.ApplicationUser.ApplicationUserId }.JsonSerialize(), Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(uriActionString, content);
                if (!response.IsSuccessStatusCode)
                    LogErrors(JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result).Errors, response, uriActionString);
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
            }
        }

        /// <summary>
        /// False without internet; the flag is also kept in Session.StatusSync.NoInternetAccess.
        /// </summary>
        public async Task<bool> IntenetAccessIsAvailable(bool showMessage, bool closeOthersPopUp)
        {
            var available = Connectivity.NetworkAccess == NetworkAccess.Internet;
            Session.StatusSync.NoInternetAccess = !available;

            if (!available && showMessage)
                await _messages.Show("Sem internet. Verifique sua conexão e tente novamente", true, ETypeAlert.Warning, 1, closeOthersPopUp, false);

            return available;
        }
        #endregion

        #region Sincronização
        /// <summary>
        /// Uploads the new local rows that depend on no other new row.
        /// </summary>
        public async Task<bool> SyncPostParalleNoDependency()
        {
            var results = await Task.WhenAll(
                SyncWeb(new Repository<Brand>(), EndPoint.Brand, true),
                SyncWeb(new Repository<Category>(), EndPoint.Category, true),
                SyncWeb(new RepositoryClient(), EndPoint.Client, true),
                SyncWeb(new Repository<PaymentCondition>(), EndPoint.PaymentCondition, true),
                SyncWeb(new Repository<KeyPIX>(), EndPoint.KeyPIX, true),
                SyncWeb(new RepositoryTributeNCM(), EndPoint.TributeNCM, true));

            return results.All(ew => ew);
        }

        /// <summary>
        /// Uploads the new local rows that point at rows of the first upload: products (brand,
        /// category, NCM), the NCM state rates and the sales made offline (client, products,
        /// conditions), which go with their items, payments, receivables, slips and invoice and
        /// are then removed from the device.
        /// </summary>
        public async Task<bool> SyncPostParalleDependencyLevelOne()
        {
            var results = await Task.WhenAll(
                SyncWeb(new RepositoryProduct(), EndPoint.Product, true),
                SyncWeb(new RepositoryTributeNCMState(), EndPoint.TributeNCMState, true),
                SyncSale());

            return results.All(ew => ew);
        }

        /// <summary>
        /// Uploads the local rows changed after they reached the server.
        /// </summary>
        public async Task<bool> SyncPutParalle()
        {
            var results = await Task.WhenAll(
                SyncWeb(new Repository<Brand>(), EndPoint.Brand, false),
                SyncWeb(new Repository<Category>(), EndPoint.Category, false),
                SyncWeb(new RepositoryClient(), EndPoint.Client, false),
                SyncWeb(new Repository<PaymentCondition>(), EndPoint.PaymentCondition, false),
                SyncWeb(new Repository<KeyPIX>(), EndPoint.KeyPIX, false),
                SyncWeb(new RepositoryTributeNCM(), EndPoint.TributeNCM, false),
                SyncWeb(new RepositoryTributeNCMState(), EndPoint.TributeNCMState, false),
                SyncWeb(new RepositoryProduct(), EndPoint.Product, false));

            return results.All(ew => ew);
        }

        /// <summary>
        /// Downloads what changed since the last sync into the local tables. Every request takes
        /// Session.Dashboard.LastSyncSincWeb when it starts; the user comes last because its
        /// download moves LastSync to now.
        /// </summary>
        public async Task SyncGetParalle()
        {
            var serviceApplicationUserApi = new ServiceApplicationUserApi();
            var serviceTributeNCMAndStateApi = new ServiceTributeNCMAndStateApi();

            var tasks = new List<Task>
            {
                new ServiceClientApi().GetClient(),
                new ServiceProductApi().GetProduct(),
                new ServiceBrandApi().GetBrand(),
                new ServiceCategoryApi().GetCategory(),
                new ServiceTypeSaleApi().GetTypeSale(),
                new ServiceFormPaymentAPI().GetFormPayment(),
                new ServicePaymentConditionAPI().GetPaymentCondition(),
                new ServiceKeyPIXAPI().GetKeyPIX(),
                GetTypeUnit(),
                serviceTributeNCMAndStateApi.GetTributeNCM(),
                new ServiceCompanyApi().Get(),
                serviceApplicationUserApi.GetSalesman()
            };

            if (Session.Company.EnableBankSlip || Session.Company.LooseBankSlip)
            {
                tasks.Add(GetOrLog(() => new ServiceAccountBankApi().Get(), EndPoint.AccountBank));
                tasks.Add(GetOrLog(() => new ServiceBankSlipDefaultInstructionsApi().Get(), EndPoint.BankSlipDefaultInstructions));
                tasks.Add(GetOrLog(() => new ServiceBankSlipDefaultInterestFineDiscountApi().Get(), EndPoint.BankSlipDefaultInterestFineDiscount));
                tasks.Add(GetOrLog(() => new ServiceBankSlipDefaultPaymentNotificationApi().Get(), EndPoint.BankSlipDefaultPaymentNotification));
            }

            if (Session.Company.EnableFiscalInvoice)
                tasks.Add(GetOrLog(() => new ServiceParametersFiscalInvoiceFlexDocsApi().Get(), EndPoint.ParametersFiscalInvoiceFlexDocs));

            await Task.WhenAll(tasks);

            await serviceApplicationUserApi.Get();
        }

        /// <summary>
        /// Refreshes what a sale needs (clients, products and stock, sale types, forms and
        /// conditions of payment, PIX keys); false when any of them failed.
        /// </summary>
        public async Task<bool> GetAllDataSaleOnline()
        {
            Session.StatusSync.ErrorApi = false;

            var results = await Task.WhenAll(
                new ServiceClientApi().GetClient(),
                new ServiceProductApi().GetProduct(),
                new ServiceTypeSaleApi().GetTypeSale(),
                new ServiceFormPaymentAPI().GetFormPayment(),
                new ServicePaymentConditionAPI().GetPaymentCondition(),
                new ServiceKeyPIXAPI().GetKeyPIX());

            return results.All(ew => ew) && !Session.StatusSync.ErrorApi;
        }

        private async Task<bool> GetTypeUnit()
        {
            var uriActionString = EndPoint.TypeUnit + Session.Dashboard.LastSyncSincWeb;
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                if (response.IsSuccessStatusCode)
                {
                    var result = JsonConvert.DeserializeObject<SyncView<IEnumerable<TypeUnit>>>(response.Content.ReadAsStringAsync().Result);
                    if (result.Data == null)
                        return false;

                    var repositoryTypeUnit = new Repository<TypeUnit>();
                    foreach (var typeUnit in result.Data)
                        repositoryTypeUnit.AddOrUpdate(typeUnit, true);
                }
                else
                    _repositoryLogApp.Add(response.Content.ReadAsStringAsync().Result ?? "", uriActionString);
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
            }
            return true;
        }

        /// <summary>
        /// For the Get methods that let network errors through.
        /// </summary>
        private async Task GetOrLog<T>(Func<Task<T>> get, string uriActionString)
        {
            try
            {
                await get();
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
            }
        }

        /// <summary>
        /// Sends the rows marked for sync (new ones by POST, changed ones by PUT) as one list and,
        /// once the server took them, marks them synchronised.
        /// </summary>
        private async Task<bool> SyncWeb<TEntity>(Repository<TEntity> repository, string uriActionString, bool post) where TEntity : class
        {
            try
            {
                var rows = (post ? repository.GetAllPostWeb() : repository.GetAllPutWeb()).ToList();
                if (!rows.Any())
                    return true;

                var content = new StringContent(rows.JsonSerialize(), Encoding.UTF8, "application/json");
                var response = post ? await _httpClient.PostAsync(uriActionString, content) : await _httpClient.PutAsync(uriActionString, content);
                var result = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode && result.Success)
                {
                    repository.UpdateSyncToWeb(rows);
                    return true;
                }

                Session.StatusSync.ErrorApi = true;
                LogErrors(result.Errors, response, uriActionString);
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
            }
            return false;
        }

        private async Task<bool> SyncSale()
        {
            var uriActionString = EndPoint.SaleAddOffline;
            try
            {
                var repositorySale = new RepositorySale();
                var sales = repositorySale.GetAllPostWeb().ToList();
                if (!sales.Any())
                    return true;

                var repositoryAccountsReceivableRelease = new RepositoryAccountsReceivableRelease();
                sales.ForEach(ew => ew.AccountsReceivableRelease.AddRange(repositoryAccountsReceivableRelease.GetBySaleId(ew.SaleId)));

                var content = new StringContent(sales.JsonSerialize(), Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(uriActionString, content);
                var result = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode && result.Success)
                {
                    repositorySale.DeleteSyncToWeb(sales);
                    return true;
                }

                Session.StatusSync.ErrorApi = true;
                LogErrors(result.Errors, response, uriActionString);
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
            }
            return false;
        }
        #endregion

        #region Dashboard
        /// <summary>
        /// The online figures of the main page, kept as the only local row; on failure the answer
        /// carries Success false and its errors go to the alerts.
        /// </summary>
        public async Task<DashboardViewOnlineView> GetAllDataOnline()
        {
            var serviceDashboardApi = new ServiceDashboardApi(new HttpClient());
            var result = await serviceDashboardApi.GetDashboardOnline(EndPoint.DashboardOnline);

            if (!result.Success)
            {
                Session.StatusSync.ErrorApi = true;
                _repositoryLogApp.Add(result.Errors, EndPoint.DashboardOnline);
            }
            return result;
        }

        public async Task<DashboardViewOnlineView> GetAllDataOnlineLooseBankSlip()
        {
            return await GetAllDataOnline();
        }

        /// <summary>
        /// The dashboard load that ends a sync: once it answers, the offline records have gone up and
        /// nothing is pending (Synchronize marks it pending again when an earlier step failed). The
        /// company's last sale number is kept, so the next sale of this device follows it (after a
        /// sign-in too).
        /// </summary>
        public async Task GetAllDataOnlinePosOffline()
        {
            var dashboard = await GetAllDataOnline();
            if (dashboard.Success)
            {
                var repositoryDashboard = new RepositoryDashboard();
                Session.Dashboard.NumberLastSale = dashboard.NumberLastSale;
                repositoryDashboard.UpdateGeneric("Dashboard", "NumberLastSale", dashboard.NumberLastSale.ToString());
                repositoryDashboard.UpdateLastSync(DateTime.Now);
                Session.Dashboard.SyncPending = false;
            }
        }
        #endregion

        #region Genéricos
        /// <summary>
        /// Rows of a report route (SyncView of a list); never null. Session.StatusSync.ErrorApi
        /// tells the caller whether this call failed.
        /// </summary>
        public async Task<List<T>> GetWSGeneric<T>(string url, bool showMessageError = false)
        {
            Session.StatusSync.ErrorApi = false;
            try
            {
                var response = await _httpClient.GetAsync(url);
                var result = JsonConvert.DeserializeObject<SyncView<List<T>>>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode && result.Data != null)
                    return result.Data;

                Session.StatusSync.ErrorApi = true;
                LogErrors(result.Errors, response, url);
                if (showMessageError)
                    await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1, true, false);
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, showMessageError, url);
            }
            return new List<T>();
        }

        /// <summary>
        /// Rows of a paged route (SyncViewPaging of a list), unwrapped; never null.
        /// </summary>
        public async Task<List<T>> GetWSGenericPaiging<T>(string url, bool showMessageError = false)
        {
            Session.StatusSync.ErrorApi = false;
            try
            {
                var response = await _httpClient.GetAsync(url);
                var result = JsonConvert.DeserializeObject<SyncViewPaging<List<T>>>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode && result.Data?.Data != null)
                    return result.Data.Data;

                Session.StatusSync.ErrorApi = true;
                LogErrors(result.Errors, response, url);
                if (showMessageError)
                    await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1, true, false);
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, showMessageError, url);
            }
            return new List<T>();
        }

        /// <summary>
        /// A call that only succeeds or fails (the e-mail routes): true when the server did it.
        /// </summary>
        public async Task<bool> GetWSGeneric(string url)
        {
            try
            {
                var response = await _httpClient.GetAsync(url);
                var result = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode && result.Success)
                    return true;

                LogErrors(result.Errors, response, url);
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, url);
            }
            return false;
        }
        #endregion

        #region Log
        /// <summary>
        /// The server's messages go to the alerts, or the HTTP status when it sent none.
        /// </summary>
        private void LogErrors(List<string> errors, HttpResponseMessage response, string uriActionString)
        {
            if (errors != null && errors.Any())
                _repositoryLogApp.Add(errors, uriActionString);
            else
                _repositoryLogApp.Add($"{response.StatusCode}", uriActionString);
        }

        /// <summary>
        /// async void, so callers cannot await it; the flag and log entry are written before the
        /// first await.
        /// </summary>
        async void ExceptionLog(Exception ex, bool showMessageError, string uriActionString)
        {
            Session.StatusSync.ErrorApi = true;
            _repositoryLogApp.Add(ex.Message ?? "", uriActionString);
            if (showMessageError)
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1, true, false);
        }
        #endregion
    }
}
