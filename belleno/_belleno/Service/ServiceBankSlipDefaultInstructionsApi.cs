/*
 * Wraps one REST endpoint for bank slip default instructions with list, single-item, create,
 * update and delete calls, all over one HTTP client shared by every instance. The constructor must
 * run before any call, because it rebuilds the shared default headers: a JSON accept header and,
 * when the session has a user, a bearer token. Both reads parse the body into a SyncView wrapper.
 * The list read also writes each returned item to the local repository. A failed read flags the
 * session's sync status, logs the status code and shows an error alert. Writes send a JSON body
 * and return the parsed SyncViewResponse whatever the status code.
 */
using _belleno.Common;
using _belleno.Model.Financial;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceBankSlipDefaultInstructionsApi : ContentPage
    {
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        /// <summary>
        /// Static, so all instances share one client and its default headers; the token of the most
        /// recently constructed instance is the one every call sends.
        /// </summary>
        static HttpClient _httpClient = new HttpClient();

        public ServiceBankSlipDefaultInstructionsApi()
        {
            // Clearing first keeps the shared headers from piling up, since without it each new
            // instance would append another Accept value and a second Authorization header.
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // With no logged-in user the client keeps no Authorization header, and calls go out
            // without a token.
            if (Session.ApplicationUser != null)
            {
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
            }
        }

        public async Task<List<BankSlipDefaultInstructions>> Get()
        {
            var rs = new List<BankSlipDefaultInstructions>();

            var endPoint = $"{EndPoint.BankSlipDefaultInstructions}";

            var httpResponse = await _httpClient.GetAsync(endPoint);
            // The body is parsed before the status is checked; on failure resultApi is not read.
            var resultApi = JsonConvert.DeserializeObject<SyncView<List<BankSlipDefaultInstructions>>>(httpResponse.Content.ReadAsStringAsync().Result);

            if (httpResponse.IsSuccessStatusCode)
            {
                // The empty list created above is what callers receive on failure; on success it
                // is replaced by the API's list.
                rs = resultApi.Data;

                var repository = new Repository<BankSlipDefaultInstructions>();
                // Each item is passed to AddOrUpdate with true; this loop only adds or updates and
                // removes no local rows.
                foreach (var view in resultApi.Data)
                    repository.AddOrUpdate(view, true);
            }
            else
            {
                // The caller still gets the empty list after the flag is set, the status code is
                // logged against the endpoint and the alert is awaited.
                Session.StatusSync.ErrorApi = true;
                _repositoryLogApp.Add($"{httpResponse.StatusCode}", EndPoint.BankSlipDefaultInstructions);
                await _messages.Show(@"Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, Common.Enums.ETypeAlert.Error, 1);
            }

            return rs;
        }

        public async Task<BankSlipDefaultInstructions> GetListDetail(Guid bankSlipDefaultInstructionsId)
        {
            var rs = new BankSlipDefaultInstructions();

            // Same endpoint as the list read, narrowed to one record by the id in the query
            // string.
            var endPoint = $"{EndPoint.BankSlipDefaultInstructions}?bankSlipDefaultInstructionsId={bankSlipDefaultInstructionsId}";

            var httpResponse = await _httpClient.GetAsync(endPoint);
            var resultApi = JsonConvert.DeserializeObject<SyncView<BankSlipDefaultInstructions>>(httpResponse.Content.ReadAsStringAsync().Result);

            // On failure the caller gets a new default-valued object rather than null, so an empty
            // result and a failed one look alike without the session flag.
            if (httpResponse.IsSuccessStatusCode)
                rs = resultApi.Data;
            else
            {
                Session.StatusSync.ErrorApi = true;
                _repositoryLogApp.Add($"{httpResponse.StatusCode}", EndPoint.BankSlipDefaultInstructions);
                await _messages.Show(@"Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, Common.Enums.ETypeAlert.Error, 1);
            }

            return rs;
        }

        public async Task<SyncViewResponse> PostNew(BankSlipDefaultInstructions bankSlipDefaultInstructions)
        {
            // Only the instruction text goes in the body; no id is sent for a new record.
            var param = new { instruction = bankSlipDefaultInstructions.Instruction };
            var content = new StringContent(param.JsonSerialize(), Encoding.UTF8, "application/json");

            var endPoint = $"{EndPoint.BankSlipDefaultInstructions}";

            var httpResponse = await _httpClient.PostAsync(endPoint, content);
            var resultApiViewResponse = JsonConvert.DeserializeObject<SyncViewResponse>(httpResponse.Content.ReadAsStringAsync().Result);

            return resultApiViewResponse;
        }

        public async Task<SyncViewResponse> Update(BankSlipDefaultInstructions bankSlipDefaultInstructions)
        {
            // The id travels in the body, so the PUT goes to the bare endpoint with no query
            // string.
            var param = new { bankSlipDefaultInstructionsId = bankSlipDefaultInstructions.BankSlipDefaultInstructionsId, instruction = bankSlipDefaultInstructions.Instruction };
            var content = new StringContent(param.JsonSerialize(), Encoding.UTF8, "application/json");

            var endPoint = $"{EndPoint.BankSlipDefaultInstructions}";

            var httpResponse = await _httpClient.PutAsync(endPoint, content);
            var resultApiViewResponse = JsonConvert.DeserializeObject<SyncViewResponse>(httpResponse.Content.ReadAsStringAsync().Result);

            return resultApiViewResponse;
        }

        public async Task<SyncViewResponse> Delete(Guid bankSlipDefaultInstructionsId)
        {
            // The record to delete is identified only by the id in the query string.
            var endPoint = $"{EndPoint.BankSlipDefaultInstructions}?bankSlipDefaultInstructionsid={bankSlipDefaultInstructionsId}";

            var httpResponse = await _httpClient.DeleteAsync(endPoint);
            var resultApiViewResponse = JsonConvert.DeserializeObject<SyncViewResponse>(httpResponse.Content.ReadAsStringAsync().Result);

            return resultApiViewResponse;
        }

    }
}
