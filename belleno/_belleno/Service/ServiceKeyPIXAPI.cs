/*
 * Synchronises KeyPIX records between the device and the remote API over one HttpClient that every
 * instance of the class shares. GetKeyPIX pulls the records for the dashboard's last web sync and
 * stores each one in the local repository. PostPutKeyPIX sends one record and reports failure
 * through that record's own Errors list instead of throwing. Failures are logged through
 * RepositoryLogApp, and exceptions also raise the session's ErrorApi flag. Construct the class
 * before calling either method, because only the constructor sets the JSON Accept header and the
 * bearer token on the shared client.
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
    public class ServiceKeyPIXAPI : ContentPage
    {
        protected Common.Messages _messages = new Common.Messages();
        /// <summary>
        /// Static, so it is shared by all instances; each construction replaces it, so the most
        /// recently built instance decides which client and headers every instance uses.
        /// </summary>
        private static HttpClient _httpClient;
        protected Repository.RepositoryLogApp _repositoryLogApp = new Repository.RepositoryLogApp();

        #region CONSTRUTOR 
        public ServiceKeyPIXAPI(HttpClient httpClient = null)
        {
            if (httpClient == null)
                httpClient = new HttpClient();

            _httpClient = httpClient;
            // Clearing the defaults before adding them leaves a supplied or reused client with
            // only these headers; the Authorization header is added only when a user is in
            // session, otherwise requests go out without it.
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (Common.Session.ApplicationUser != null)
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Common.Session.ApplicationUser.AccessToken);
        }
        #endregion

        #region KEY PIX
        public async Task<bool> GetKeyPIX()
        {            
            // The last-sync value is appended straight to the endpoint text, with no separator
            // added here.
            string uriActionString = $"{Common.EndPoint.KeyPIX}{Common.Session.Dashboard.LastSyncSincWeb}";
            try
            {
                HttpResponseMessage responseTask = await _httpClient.GetAsync(uriActionString);
                if (responseTask.IsSuccessStatusCode)
                {
                    var keyPIX = JsonConvert.DeserializeObject<Model.Global.Resume.SyncView<IEnumerable<Model.Financial.KeyPIX>>>(responseTask.Content.ReadAsStringAsync().Result);
                    // A missing Data payload, a failed status and a caught exception return
                    // false; an empty list returns true.
                    if (keyPIX.Data == null)
                        return false;
                    else if (keyPIX.Data.Any())
                    {
                        var repository = new Repository.Repository<KeyPIX>();
                        foreach (var item in keyPIX.Data)
                            repository.AddOrUpdate(item, true);
                    }
                    return true;
                }
                else
                    _repositoryLogApp.Add($"{responseTask.Content.ReadAsStringAsync().Result}" ?? "", uriActionString);
            }
            catch (Exception e) { ExceptionLog(e, false, uriActionString); }

            return false;
        }

        public async Task<KeyPIX> PostPutKeyPIX(KeyPIX obj)
        {            
            try
            {
                // Emptying the list first means an obj returned with no Errors signals success;
                // errors from an earlier attempt would otherwise look like a new failure.
                obj.Errors.Clear();
                string uriActionString = Common.EndPoint.KeyPIX + "/bo";
                // Only these six fields form the request body; any other property on KeyPIX is not
                // sent.
                var rq = new
                {
                    obj.CompanyId,
                    obj.CreatedAt,
                    obj.KeyPIXId,
                    obj.Key,
                    obj.Active,
                    obj.TypeKeyPIX
                };
                string json = rq.JsonSerialize();
                var stringContent = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage responseTask;

                // Both verbs target the same /bo address; obj.New alone decides between POST and
                // PUT.
                if (obj.New)
                    responseTask = await _httpClient.PostAsync(uriActionString, stringContent);
                else
                    responseTask = await _httpClient.PutAsync(uriActionString, stringContent);

                // Success is read from the Success flag in the body, not from the HTTP status, so
                // a body that cannot be parsed throws and lands in the catch below.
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
                // Any exception, including a network failure, raises the session's API error flag
                // and replaces Errors with two fixed user-facing messages, without a log entry.
                Common.Session.StatusSync.ErrorApi = true;
                List<string> errors = new List<string>() { "Não foi possível cadastrar / atualizar", "Verifique sua conexão com a internet e tente novamente" };
                obj.Errors = errors;
                return obj;
            }
        }

        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Declared async void, so callers cannot await it; the only caller in this class passes
        /// false, so just the flag and the log entry happen.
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
