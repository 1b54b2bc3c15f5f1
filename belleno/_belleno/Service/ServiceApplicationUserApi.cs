/*
 * Exchanges application-user and salesman data with the web API. It pulls the current user and the
 * salesman list into local repositories, creates or updates a salesman's user account, pushes the
 * user's fiscal-invoice and bank-slip sequence counters, and asks for a new password. All calls
 * share one static HttpClient set by the constructor. By default that client carries a JSON Accept
 * header and the Bearer token from Session.ApplicationUser, so Session must hold a user before
 * construction. Replies are parsed into SyncView or SyncViewResponse wrappers. Failures are
 * written to RepositoryLogApp, and ExceptionLog also sets Session.StatusSync.ErrorApi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Repository;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceApplicationUserApi : ContentPage
    {
        /// <summary>
        /// Static, so every instance shares the client assigned by the most recent constructor
        /// call, and a new instance replaces it for all of them.
        /// </summary>
        private static HttpClient _httpClient;
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        public ServiceApplicationUserApi(HttpClient httpClient = null)
        {
            // Without an injected client, a new one gets only a JSON Accept header and the current
            // session token; an injected client is used as given, with its own headers.
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
            }
            _httpClient = httpClient;
        }

        public async Task<bool> Get()
        {
            // The URL is the user endpoint with Session.Dashboard.LastSyncSincWeb appended as
            // text, with no separator added here.
            var uriActionString = EndPoint.ApplicationUser + Session.Dashboard.LastSyncSincWeb;
            var token = Session.ApplicationUser.AccessToken;
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                if (response.IsSuccessStatusCode)
                {
                    var jsonRetorno = JsonConvert.DeserializeObject<Model.Global.Resume.SyncView<Model.Authentication.ApplicationUser>>(response.Content.ReadAsStringAsync().Result);

                    // Returns false only when a success response has no user payload; an error
                    // status and a caught exception both fall through to return true.
                    if (jsonRetorno.Data == null)
                        return false;

                    var serviceFile = new ServiceFile();
                    var repository = new Repository.Repository<Model.Authentication.ApplicationUser>();
                    // The server's record is about to replace the session user, so the locally
                    // held access token is copied onto it first. Without this, the session would
                    // lose the token that later requests send.
                    jsonRetorno.Data.AccessToken = token;
                    repository.AddOrUpdate(jsonRetorno.Data, true);
                    var _repositoryDashboard = new RepositoryDashboard();
                    // LastSync is stamped with local time and the dashboard is saved after the
                    // user record. The report menu list is reloaded only after
                    // Session.ApplicationUser has been replaced.
                    Session.Dashboard.LastSync = DateTime.Now;
                    _repositoryDashboard.AddOrUpdate(Session.Dashboard, true);
                    Session.ApplicationUser = jsonRetorno.Data;
                    Common.Dashboard.LoadListMenuReports();
                }
                else
                    _repositoryLogApp.Add(response.Content.ReadAsStringAsync().Result.ToString() ?? "", uriActionString);
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
            }
            return true;
        }

        public async Task<bool> GetSalesman()
        {
            var uriActionString = EndPoint.Salesman ?? "";
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                // The body is parsed before the status is checked, so a body that is not JSON
                // throws into the catch block and goes to ExceptionLog.
                var jsonRetorno = JsonConvert.DeserializeObject<Model.Global.Resume.SyncView<IEnumerable<Salesman>>>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode)
                {
                    if (jsonRetorno.Data == null)
                        return false;

                    // Each salesman is upserted one at a time. An empty list is not a failure, but
                    // its raw body is logged. A non-success status does nothing here, and the
                    // method still returns true.
                    if (jsonRetorno.Data.Any())
                    {
                        var repository = new Repository.Repository<Model.Commercial.Salesman>();
                        foreach (var item in jsonRetorno.Data)
                            repository.AddOrUpdate(item, true);
                    }
                    else
                        _repositoryLogApp.Add(response.Content.ReadAsStringAsync().Result.ToString() ?? "", uriActionString);
                }
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
            }

            return true;

        }

        public async Task<Model.Global.Resume.SyncViewResponse> PostPutApplicatioUser(Model.Commercial.Salesman obj)
        {
            var rs = new Model.Global.Resume.SyncViewResponse();
            try
            {
                // New salesmen are posted to the create route, and existing ones are sent with PUT
                // to the base user endpoint.
                var uriActionString = (obj.New) ? $"{EndPoint.ApplicationUser}/create" : EndPoint.ApplicationUser ?? "";

                // Only these fields are sent. UserName is the email for a new user and null
                // otherwise, and the phone number passes through FormatOnlyNumbers first.
                var applicationUser = new
                {
                    obj.ApplicationUserId, obj.IsActive, obj.FirstName, obj.LastName,
                    obj.NickName, UserName = (obj.New) ? obj.Email : null, obj.Email, PhoneNumber = obj.PhoneNumber.FormatOnlyNumbers(), obj.AllowSendFiscalInvoice, obj.AllowGenereateBankSlip, obj.AllowAlterSaleAfterSended,
                    obj.AllowReceiveAccountsReceivable, obj.AllowAccountsReceivable, obj.FiscalInvoiceSequence, obj.FiscalInvoiceSerie,
                    obj.AllowManualPaidBankSlip, obj.AllowCancelBankSlip, obj.AllowDeleteSale, obj.AllowScheduled, obj.AllowEditAccountReleaseReceivable, obj.Profile,
                    obj.AllowDiscountSale, obj.AllowNFSe
                };

                var laJsonObject = applicationUser.JsonSerialize();   //serializar objeto
                var stringContent = new StringContent(laJsonObject, UnicodeEncoding.UTF8, "application/json");  //converter em string
                HttpResponseMessage response;

                if (obj.New)
                    response = await _httpClient.PostAsync(uriActionString, stringContent);
                else
                    response = await _httpClient.PutAsync(uriActionString, stringContent);

                // On success the parsed body is not used and the empty SyncViewResponse created at
                // the start is returned, so an unset Errors list means the save went through.
                var jsonRetorno = JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());

                if (!response.IsSuccessStatusCode)
                {
                    _repositoryLogApp.Add(jsonRetorno.Errors, uriActionString);
                    // Server errors are logged with the URL and copied into the returned object.
                    rs.Errors = jsonRetorno.Errors.ToList();
                    return rs;
                }

            }
            catch (Exception)
            {
                // Any exception, including a body that cannot be parsed, yields these two fixed
                // messages instead of the exception details.
                var listError = new List<string> { "Não foi possível atualizar / cadastrar", "Verifique sua conexão com a internet e tente novamente" };
                rs.Errors = listError;
            }
            return rs;
        }

        public async Task<Model.Global.Resume.SyncViewResponse> UpdateFiscalSequence()
        {
            // Sends only the session user's FiscalInvoiceSequence as a one-property JSON object.
            // There is no try block, so exceptions from the request or the parsing reach the
            // caller.
            var loUpdateSequenceCounter = new { Session.ApplicationUser.FiscalInvoiceSequence };

            var stringContent = new StringContent(loUpdateSequenceCounter.JsonSerialize(), UnicodeEncoding.UTF8, "application/json");  //converter em string
            var uriActionString = EndPoint.ApplicationUser + "/update-sequence-fiscal-invoice";
            var response = await _httpClient.PutAsync(uriActionString, stringContent);

            var retornoJson = JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewResponse>(response.Content.ReadAsStringAsync().Result);
            return retornoJson;
        }

        public async Task<Model.Global.Resume.SyncViewResponse> UpdateBankSlipSequence()
        {
            // Same flow as the fiscal update, but it sends BankSlipSequence to its own route.
            var loUpdateSequenceCounter = new { Session.ApplicationUser.BankSlipSequence };

            var stringContent = new StringContent(loUpdateSequenceCounter.JsonSerialize(), UnicodeEncoding.UTF8, "application/json");  //converter em string
            var uriActionString = EndPoint.ApplicationUser + "/update-sequence-bank-slip";
            var response = await _httpClient.PutAsync(uriActionString, stringContent);

            var retornoJson = JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewResponse>(response.Content.ReadAsStringAsync().Result);
            return retornoJson;
        }


        public async Task<Model.Global.Resume.SyncViewResponse> SendNewPassword(Guid applicationUserId)
        {
            var rs = new Model.Global.Resume.SyncViewResponse();
            try
            {
                // The user id travels in the query string of a GET request.
                var uriActionString = $"{EndPoint.ApplicationUser}/send-new-password?applicationUserId={applicationUserId}";

                var response = await _httpClient.GetAsync(uriActionString);
                var jsonRetorno = JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewResponse>(response.Content.ReadAsStringAsync().Result);
                // The parsed body is returned on both outcomes; on failure its errors are logged
                // first.
                if (response.IsSuccessStatusCode)
                    return jsonRetorno;

                _repositoryLogApp.Add(jsonRetorno.Errors, uriActionString);
                return jsonRetorno;
            }
            catch (Exception)
            {
                var listError = new List<string> { "Não foi possível atualizar / cadastrar", "Verifique sua conexão com a internet e tente novamente" };
                rs.Errors = listError;
            }
            return rs;
        }

        private async void ExceptionLog(Exception ex, bool showMessageError, string uriActionString)
        {
            // Both callers in this class pass false for showMessageError, so the only effects are
            // the shared error flag and the log entry.
            Session.StatusSync.ErrorApi = true;
            _repositoryLogApp.Add(ex.Message ?? "", uriActionString);
            if (showMessageError)
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error);
        }


    }
}
