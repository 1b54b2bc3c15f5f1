/*
 * Fetches the fiscal invoice parameters from the API and keeps a local copy, and pushes the
 * locally stored sequence number back. Get saves what the server returns through the repository,
 * and Update reads the first stored record and sends its id and FiscalInvoiceSequence with a PUT.
 * A sequence written locally, for example by
 * ServiceParametersFiscalInvoiceFlexDocs.UpdateSequencce, therefore reaches the server only when
 * Update is called. Neither method catches exceptions, so network and parse failures reach the
 * caller. The constructor gives the shared static client its JSON Accept header and, when a user
 * is in session, its bearer token.
 */
using _belleno.Common;
using _belleno.Model.Administration;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Text;
using Xamarin.Forms;


namespace _belleno.Service
{
    public class ServiceParametersFiscalInvoiceFlexDocsApi : ContentPage
    {
        /// <summary>
        /// Static and replaced by each constructor call, so all instances use the client and
        /// headers set by the latest one.
        /// </summary>
        private static HttpClient _httpClient = new HttpClient();
        protected Common.Messages _messages = new Common.Messages();
        protected Repository.RepositoryLogApp _repositoryLogApp = new Repository.RepositoryLogApp();

        #region CONSTRUTOR
        public ServiceParametersFiscalInvoiceFlexDocsApi(HttpClient httpClient = null)
        {
            if (httpClient == null)
                httpClient = new HttpClient();
            _httpClient = httpClient;
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (Common.Session.ApplicationUser != null)
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Common.Session.ApplicationUser.AccessToken);
        }
        #endregion

        public async Task<ParametersFiscalInvoiceFlexDocs> Get()
        {
            ParametersFiscalInvoiceFlexDocs rs = new ParametersFiscalInvoiceFlexDocs();
            var _url = EndPoint.ParametersFiscalInvoiceFlexDocs ?? "";

            HttpResponseMessage responseTask = await _httpClient.GetAsync(_url);
            // The body is parsed before the status check, so an unparseable error body throws
            // instead of reaching the logging branch.
            var viewResponse = JsonConvert.DeserializeObject<Model.Global.Resume.SyncView<ParametersFiscalInvoiceFlexDocs>>(responseTask.Content.ReadAsStringAsync().Result);
            if (responseTask.IsSuccessStatusCode)
            {
                rs = viewResponse.Data;

                // Null data returns a fresh empty object, and nothing is stored locally.
                if (rs == null)
                    return new ParametersFiscalInvoiceFlexDocs();

                var rep = new Repository.Repository<ParametersFiscalInvoiceFlexDocs>();
                rep.AddOrUpdate(rs, true);
            }
            else
            {
                // A failed status raises the session's API error flag, logs the code, shows an
                // alert and returns the empty object created at the top.
                Common.Session.StatusSync.ErrorApi = true;
                _repositoryLogApp.Add($"{responseTask.StatusCode}", EndPoint.ParametersFiscalInvoiceFlexDocs);
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, Common.Enums.ETypeAlert.Error, 1);
            }
            return rs;
        }

        public async Task<Model.Global.Resume.SyncViewResponse> Update()
        {
            var rep = new Repository.Repository<ParametersFiscalInvoiceFlexDocs>();
            // Only the first stored record is sent; with none stored, the method returns a default
            // SyncViewResponse without making a request.
            var getFirst = rep.GetFirst();
            if (getFirst != null)
            {
                // Just the id and the sequence number make up the request body.
                var rq = new { getFirst.ParametersFiscalInvoiceFlexDocsId, getFirst.FiscalInvoiceSequence };
                string json = rq.JsonSerialize();
                var stringContent = new StringContent(json, Encoding.UTF8, "application/json");
                var _url = EndPoint.ParametersFiscalInvoiceFlexDocs ?? "";

                HttpResponseMessage responseTask = await _httpClient.PutAsync(_url, stringContent);
                // Returned whatever the HTTP status; callers read success from the response
                // itself.
                var viewResponse = JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewResponse>(responseTask.Content.ReadAsStringAsync().Result);
                return viewResponse;
            }
            return new Model.Global.Resume.SyncViewResponse();
        }
    }
}
