/*
 * Synchronises payment conditions between the device and the remote API, through one HttpClient
 * shared by all instances. GetPaymentCondition downloads the conditions for the dashboard's last
 * web sync and saves each one to the local repository, returning whether the download was usable.
 * PostPutPaymentCondition sends a single condition and returns the same object, using its Errors
 * list to carry server or connection failures. Create an instance before calling either method, so
 * the shared client carries the JSON Accept header and, when a user is in session, the bearer
 * token.
 */
using _belleno.Common;
using _belleno.Model.Financial;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServicePaymentConditionAPI : ContentPage
    {
        #region FIELDS
        protected Common.Messages _messages = new Common.Messages();
        /// <summary>
        /// Static: each constructor call overwrites it, so the most recent instance sets the client
        /// and headers used by all.
        /// </summary>
        private static HttpClient _httpClient;
        protected Repository.RepositoryLogApp _repositoryLogApp = new Repository.RepositoryLogApp();
        #endregion

        #region CONSTRUTOR 
        public ServicePaymentConditionAPI(HttpClient httpClient = null)
        {
            if (httpClient == null)
                httpClient = new HttpClient();

            _httpClient = httpClient;
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            // Clearing the defaults before adding keeps headers from an earlier setup out of later
            // requests; with no session user, no Authorization header is sent.
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (Common.Session.ApplicationUser != null)
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Common.Session.ApplicationUser.AccessToken);
        }
        #endregion

        #region PAYMENT CONDITION
        public async Task<bool> GetPaymentCondition()
        {            
            // The last-sync value is appended straight to the endpoint text.
            string uriActionString = $"{Common.EndPoint.PaymentCondition}{Common.Session.Dashboard.LastSyncSincWeb}";
            try
            {
                HttpResponseMessage responseTask = await _httpClient.GetAsync(uriActionString);
                if (responseTask.IsSuccessStatusCode)
                {
                    var paymentCondition = JsonConvert.DeserializeObject<Model.Global.Resume.SyncView<IEnumerable<Model.Financial.PaymentCondition>>>(responseTask.Content.ReadAsStringAsync().Result);
                    // A missing Data returns false, as do a failed status and exceptions once
                    // they are logged.
                    if (paymentCondition.Data == null)
                        return false;
                    else if (paymentCondition.Data.Any())
                    {
                        var repository = new Repository.Repository<PaymentCondition>();
                        // Items are saved one at a time; if saving one throws, the catch below
                        // returns false while those already saved stay stored.
                        foreach (var item in paymentCondition.Data)
                            repository.AddOrUpdate(item, true);
                    }
                    return true;
                }
                else
                    _repositoryLogApp.Add($"{responseTask.Content.ReadAsStringAsync().Result.ToString()}" ?? "", uriActionString);
            }
            catch (Exception e) { ExceptionLog(e, false, uriActionString); }

            return false;
        }

        public async Task<PaymentCondition> PostPutPaymentCondition(PaymentCondition obj)
        {
            try
            {
                // Emptied first so that an empty Errors list on return means the save went
                // through.
                obj.Errors.Clear();
                string uriActionString = Common.EndPoint.PaymentCondition + "/bo";
                // Only these seven fields make up the request body.
                var rq = new
                {
                    obj.CompanyId,
                    obj.CreatedAt,
                    obj.PaymentConditionId,
                    obj.Name,
                    obj.IntervalDays,
                    obj.Active,
                    obj.TypePaymentCondition
                };
                string json = rq.JsonSerialize();
                var stringContent = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage responseTask;

                // POST for a new condition and PUT for an existing one, both to the same /bo
                // address.
                if (obj.New)
                    responseTask = await _httpClient.PostAsync(uriActionString, stringContent);
                else
                    responseTask = await _httpClient.PutAsync(uriActionString, stringContent);

                // Success comes from the Success flag in the body, not from the HTTP status; on
                // failure the server's messages are logged and copied onto obj.
                var response = JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewResponse>(responseTask.Content.ReadAsStringAsync().Result.ToString());

                if (response.Success)
                    return obj;
                else
                {
                    _repositoryLogApp.Add(response.Errors, uriActionString);
                    obj.Errors = response.Errors.ToList();
                    return obj;
                }
            }
            catch (Exception)
            {
                // Any exception sets the API error flag and swaps Errors for two fixed messages,
                // without a log entry.
                Common.Session.StatusSync.ErrorApi = true;
                List<string> errors = new List<string>() { "Não foi possível cadastrar / atualizar", "Verifique sua conexão com a internet e tente novamente" };
                obj.Errors = errors;
                return obj;
            }
        }

        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Declared async void, so it runs without being awaited; the only caller here passes
        /// false, so no alert is shown.
        /// </summary>
        private async void ExceptionLog(Exception ex, bool showMessageError, string uriActionString)
        {
            Common.Session.StatusSync.ErrorApi = true;
            _repositoryLogApp.Add(ex.Message ?? "", uriActionString);
            if (showMessageError)
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, Common.Enums.ETypeAlert.Error, 1);
        }
        #endregion
    }
}
