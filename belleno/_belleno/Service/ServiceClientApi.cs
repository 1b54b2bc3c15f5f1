/*
 * Synchronizes clients from the server into local storage, pushes one client up as a create or
 * update, and looks up postal codes and company documents for client forms. The constructor either
 * takes an HttpClient or builds one carrying the session user's token, and stores it in a static
 * field, so the newest instance's client is used by every instance. Sync reports a bool, the write
 * returns the client with Errors filled on failure, and the document lookup returns a Client whose
 * IsValid is set only on success.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Global;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceClientApi : ContentPage
    {
        #region Atributos
        /// <summary>
        /// Static but assigned in each constructor, so creating any instance replaces the client
        /// for all others.
        /// </summary>
        private static HttpClient _httpClient;
        private ServicePostalCodeApi _servicePostalCodeApi;
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        #endregion

        #region Construtores
        public ServiceClientApi(HttpClient httpClient = null)
        {
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // This dereferences Session.ApplicationUser without a check, so building without a
                // client requires a logged-in user.
                httpClient.DefaultRequestHeaders.Add(name: "Authorization", value: "Bearer " + Session.ApplicationUser.AccessToken);
            }
            _httpClient = httpClient;
        }
        #endregion

        #region Métodos
        public async Task<bool> GetClient()
        {
            var uriActionString = EndPoint.Client + Common.Session.Dashboard.LastSyncSincWeb;
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                if (response.IsSuccessStatusCode)
                {
                    SyncViewClient result = JsonConvert.DeserializeObject<SyncViewClient>(response.Content.ReadAsStringAsync().Result);

                    if (result.Data == null)
                        return false;

                    RepositoryClient repositoryClient = new RepositoryClient();

                    // During login the whole batch goes through one bulk Add; at other times each
                    // client is upserted one by one.
                    if (result.Data.Clients.Any())
                    {
                        if (Common.Session.Login)
                            repositoryClient.Add(entities: result.Data.Clients, isSyncProcess: true);
                        else
                            foreach (var client in result.Data.Clients)
                                repositoryClient.AddOrUpdate(entity: client, isSyncProcess: true);
                    }

                    // Deletion by the returned ids applies only to salesman users; other users
                    // keep those local clients.
                    if (result.Data.ClientsId.Any() && Session.ApplicationUser.IsSalesman)
                        repositoryClient.DeleteByClientIds(clientIds: result.Data.ClientsId);
                    return true;
                }
                else
                    _repositoryLogApp.Add(response.Content.ReadAsStringAsync().Result ?? "", api: "Sem detalhes");
            }
            catch (Exception ex)
            {
                // The log entry gets the label "Client" instead of the URL that failed.
                ExceptionLog(ex: ex, showMessageError: false, uriActionString: "Client");
            }
            return false;
        }

        public async Task<Client> PostPutClient(Client obj)
        {
            try
            {
                var uriActionString = EndPoint.ClientOnline;

                // The document field picks CPF for natural persons and Document otherwise, digits
                // only; an empty Email and an unset or default ApplicationUserId are sent as null
                // so the server receives no value for them.
                var jClient = new { obj.ClientId, obj.CompanyId, obj.CreatedAt, obj.DateInactive, obj.ClientType, 
                    obj.SexType, obj.StateRegistration, obj.Name, obj.NameFantasy, CPFCNPJ = obj.ClientType == EClientType.NaturalPerson ? obj.CPF.FormatOnlyNumbers() : obj.Document.FormatOnlyNumbers(), 
                    obj.Street, obj.Neighborhood, PostalCode = obj.PostalCode.FormatOnlyNumbers(), obj.Number, obj.Complement, PhoneNumber = obj.PhoneNumber.FormatOnlyNumbers(), 
                    CellPhone = obj.CellPhone.FormatOnlyNumbers(), obj.Contact, obj.Site, Email = string.IsNullOrEmpty(obj.Email) ? null : obj.Email, obj.Active, 
                    obj.AllowSaleWithPendency, obj.CityName, obj.CityCode, obj.State, obj.StateCode, 
                    obj.StateInitials, obj.ManualPostalCode, obj.Reference, ApplicationUserId = obj.ApplicationUserId == null || obj.ApplicationUserId == new System.Guid() ? (System.Guid?)null : obj.ApplicationUserId, obj.BirthDate, 
                    obj.SendMailBankSlip, obj.EmailBankSlip, obj.SendMailFiscalInvoice, obj.EmailFiscalInvoice, obj.SendMailSales, obj.EmailSales, 
                    obj.TaxRegime, obj.AllowSendPaymentNotification, obj.Code, obj.TaxpayeExemptFromStateRegistration };

                var jsondata = jClient.JsonSerialize();
                StringContent content = new StringContent(jsondata, Encoding.UTF8, "application/json");
                HttpResponseMessage response;
                // New selects POST for creation and PUT for update, both against the same
                // endpoint.
                if (obj.New)
                    response = await _httpClient.PostAsync(uriActionString, content);
                else
                    response = await _httpClient.PutAsync(uriActionString, content);

                var result = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());
                // The body's Success flag decides the outcome; on failure the server's errors are
                // logged and copied onto the client.
                if (result.Success)
                    return obj;
                else
                {
                    _repositoryLogApp.Add(result.Errors, uriActionString);
                    obj.Errors = result.Errors.ToList();
                }
            }
            catch
            {
                // Unlike the other write methods, this catch does not raise the sync error flag;
                // it only fills Errors with two fixed messages.
                List<string> errors = new List<string>() { "Não foi possível atualizar / cadastrar", "Verifique sua conexão com a internet e tente novamente" };
                obj.Errors = errors;
            }
            // Every path returns the same instance, so callers check Errors to tell success from
            // failure.
            return obj;
        }

        public async Task<PostalCodeView> FindPostalCode(string postalCode)
        {
            // A new postal-code service is built per call on the shared client, so it sends the
            // same headers.
            _servicePostalCodeApi = new ServicePostalCodeApi(_httpClient);
            return await _servicePostalCodeApi.FindPostalCode(postalCode: postalCode);
        }

        public async Task<Client> FindCNPJ(string document)
        {
            var cnpj = new Client();
            try
            {
                // Without internet the request is skipped and an alert is shown; the empty Client
                // is still returned.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // Only the digits of the document go into the query string.
                    var uriActionString = EndPoint.GetCNPJ + "?document=" + document.FormatOnlyNumbers();
                    var response = await _httpClient.GetAsync(uriActionString);
                    if (response.IsSuccessStatusCode)
                    {
                        var jsonString = response.Content.ReadAsStringAsync().Result;
                        var jsonValue = JsonConvert.DeserializeObject<SyncView<Client>>(jsonString);
                        cnpj = jsonValue.Data;
                        // IsValid is set to true only on this path, letting callers tell a found
                        // record from the empty fallback.
                        cnpj.IsValid = true;
                    }
                    else
                        await _messages.Show("CNPJ não localizado. Informe os dados manualmente ou tente novamente", true, ETypeAlert.Error, 1, false, false);
                }
                else
                    await _messages.Show("Sem internet. Verifique sua conexão e tente novamente", true, ETypeAlert.Error, 1, false, false);
            }
            catch (Exception)
            {
                await _messages.Show("Erro ao tentar localizar o CNPJ", true, ETypeAlert.Error, 1, false, false);
            }
            return cnpj;
        }

        /// <summary>
        /// async void, so callers move on at once; the flag and log entry are written
        /// synchronously, and the alert shows only on request, which the one caller here does not
        /// make.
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
