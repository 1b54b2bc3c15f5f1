/*
 * Downloads payment forms changed since the dashboard's last web sync and stores each one through
 * Repository<FormPayment>.AddOrUpdate, returning true when the download succeeded. Every
 * constructor run resets the headers of the shared static HttpClient and adds the bearer token
 * only when a session user exists. An HTTP error logs the response body. An exception inside the
 * request sets the sync error flag and logs its message. Both end in false.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceFormPaymentAPI : ContentPage
    {
        /// <summary>
        /// Static and not initialized here, so every constructor run assigns it and resets its
        /// headers for all instances.
        /// </summary>
        static HttpClient _httpClient;
        protected readonly Common.Messages _messages = new Common.Messages();
        protected readonly RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        /// <summary>
        /// Unlike the other services, a passed-in client also has its headers cleared and replaced
        /// here.
        /// </summary>
        public ServiceFormPaymentAPI(HttpClient httpClient = null)
        {
            if (httpClient == null)
                httpClient = new HttpClient();

            _httpClient = httpClient;
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (Session.ApplicationUser != null)
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
        }

        public async Task<bool> GetFormPayment()
        {
            // LastSyncSincWeb is appended directly to the endpoint. This runs outside the try, so
            // Session.Dashboard must be set.
            var uriActionString = $"{EndPoint.FormPayment}{Session.Dashboard.LastSyncSincWeb}";

            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                if (response.IsSuccessStatusCode)
                {
                    var json = JsonConvert.DeserializeObject<SyncView<System.Collections.Generic.IEnumerable<FormPayment>>>(response.Content.ReadAsStringAsync().Result);
                    // A null Data returns false, as do HTTP errors and exceptions after
                    // logging.
                    if (json.Data == null)
                        return false;

                    // An empty list still returns true, and nothing is stored or removed locally.
                    if (json.Data.Any())
                    {
                        var repo = new Repository<FormPayment>();
                        foreach (var obj in json.Data)
                        {
                            repo.AddOrUpdate(obj, true);
                        }
                    }
                    return true;
                }
                else
                {
                    // For an HTTP error the raw response body is logged against the requested
                    // address, and the method falls through to false.
                    _repositoryLogApp.Add(response.Content.ReadAsStringAsync().Result.ToString() ?? "", uriActionString);
                }

            }
            catch (Exception ex)
            {
                // Passing false means no alert is shown. The error flag is set and the message is
                // logged before the method returns false.
                ExceptionLog(ex, false, uriActionString);
            }

            return false;
        }

        private async void ExceptionLog(Exception ex, bool showMessageError, string uriActionString)
        {
            Session.StatusSync.ErrorApi = true;
            _repositoryLogApp.Add(ex.Message ?? "", uriActionString);
            if (showMessageError)
                await _messages.Show(msg: "Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", error: true, typeAlert: ETypeAlert.Error, timeSnack: 1, cancel: true);
        }
    }
}
