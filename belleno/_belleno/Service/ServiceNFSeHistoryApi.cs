/*
 * Reads and acts on NFS-e records held by the remote API: paged listing, detail by sale, cancel,
 * send, PDF download, print data and sequence update. Every method goes through one static
 * HttpClient; the constructor sets its JSON Accept header and bearer token only when it builds the
 * client itself, so a supplied client keeps whatever headers it already has. Methods report
 * failure in different ways: some log, show an alert and return an empty object, some return an
 * object carrying an Errors list, and GetListDetail and GetToPrint have no catch, so their
 * exceptions reach the caller. The PDF methods hand the returned link to ServiceFile to save the
 * document on the device.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Administration;
using _belleno.Model.Commercial;
using _belleno.Model.Fiscal;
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
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceNFSeHistoryApi : ContentPage
    {
        #region FIELDS
        protected Common.Messages _messages = new Common.Messages();
        /// <summary>
        /// Static, so every instance shares one client; each constructor call replaces it,
        /// including the one created by this initializer.
        /// </summary>
        private static HttpClient _httpClient = new HttpClient();
        private readonly ServiceFile _serviceFile = new ServiceFile();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        #endregion

        #region CONSTRUTOR
        public ServiceNFSeHistoryApi(HttpClient httpClient = null)
        {
            // Only a client built here gets headers, and the token is read from the session user
            // at construction time, so the header keeps that token until another instance is
            // constructed.
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Common.Session.ApplicationUser.AccessToken);
            }
            _httpClient = httpClient;
        }
        #endregion

        public async Task<SyncViewPaging<List<NFSe>>> GetList(int page = 1, bool _onlyAuthorized = false, DateTime? dateStart = null, DateTime? dateEnd = null, string filter = "", string order = "CreatedAt", string direction = "DESC", int records = 15)
        {
            var rs = new SyncViewPaging<List<NFSe>>();

            try
            {
                // Dates are sent as yyyy-MM-dd; an absent date becomes an empty parameter, such as
                // dateStart= with nothing after it.
                string _dateStart = dateStart.HasValue ? string.Format("{0:yyyy-MM-dd}", dateStart) : "";
                string _dateEnd = dateEnd.HasValue ? string.Format("{0:yyyy-MM-dd}", dateEnd) : "";
                // The onlyAuthorized parameter is appended only when requested; otherwise it is
                // left out of the query entirely.
                string onlyAuthorized = _onlyAuthorized ? "&onlyAuthorized=true" : "";

                // With the defaults, page 2 and no dates, this gives
                // ".../bo/?records=15&page=2&order=CreatedAt&direction=DESC&filter=&dateStart=&dateEnd=".
                string uriActionString = $"{EndPoint.NFSe}/bo/?records={records}&page={page}&order={order}&direction={direction}&filter={filter}&dateStart={_dateStart}&dateEnd={_dateEnd}{onlyAuthorized}";
                HttpResponseMessage responseTask = await _httpClient.GetAsync(uriActionString);
                // The body is parsed before the status is checked, so an error body that is not
                // valid JSON throws and is handled by the catch rather than by the else branch.
                var viewResponse = JsonConvert.DeserializeObject<SyncViewPaging<List<NFSe>>>(responseTask.Content.ReadAsStringAsync().Result);
                if (responseTask.IsSuccessStatusCode)
                    rs = viewResponse;
                else
                {
                    // On a failed status the caller still receives the empty paging object created
                    // at the top, after the status code is logged and an alert is shown.
                    _repositoryLogApp.Add($"{responseTask.StatusCode}", EndPoint.NFSe);
                    await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1);
                }
            }
            catch (Exception)
            {
                _repositoryLogApp.Add($"Erro ao listar as NFS-e", EndPoint.NFSe);
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1);
            }

            return rs;
        }

        public async Task<NFSe> GetListDetail(Guid saleId)
        {
            var rs = new NFSe();

            // No try block here: a network or parse exception propagates to the caller instead of
            // being logged.
            string uriActionString = $"{EndPoint.NFSe}?saleId={saleId}";            
            HttpResponseMessage responseTask = await _httpClient.GetAsync(uriActionString);
            var viewResponse = JsonConvert.DeserializeObject<SyncView<NFSe>>(responseTask.Content.ReadAsStringAsync().Result);
            if (responseTask.IsSuccessStatusCode)
            {
                // Data may be null even on success; the empty NFSe from the top is returned only
                // on a failed status.
                rs = viewResponse.Data;
            }
            else
            {
                _repositoryLogApp.Add($"{responseTask.StatusCode}", uriActionString);
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1);
            }
            return rs;
        }

        /// <summary>
        /// The caller supplies the request body as ready-made JSON, which is posted unchanged.
        /// </summary>
        public async Task<NFSe> CancelNFSe(string json)
        {
            string uriActionString = $"{EndPoint.NFSe}/cancel";

            try
            {
                HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpResponseMessage responseTask = await _httpClient.PostAsync(uriActionString, content);
                var viewResponse = JsonConvert.DeserializeObject<SyncView<NFSe>>(responseTask.Content.ReadAsStringAsync().Result.ToString());

                // The outcome comes from the body's Success flag; both branches return the
                // server's Data, so a failed cancel comes back as whatever the server sent,
                // possibly null, with its errors only logged.
                if (viewResponse.Success)
                {
                    return viewResponse.Data;
                }
                else
                {
                    _repositoryLogApp.Add(viewResponse.Errors, "Sem detalhes");
                    return viewResponse.Data;
                }
            }
            catch (Exception e) { ExceptionLog(e, false, uriActionString); return new NFSe() { Errors = new List<string>() { "Erro ao tentar cancelar a NFS-e", "Tente novamente mais tarde" } }; }
        }

        public async Task<NFSe> Send(Guid saleId, bool resend = false)
        {
            var _url = EndPoint.NFSe ?? "";
            try
            {
                HttpResponseMessage responseTask = await _httpClient.GetAsync($"{_url}/send?saleId={saleId}");
                SyncView<NFSe> nfse = JsonConvert.DeserializeObject<SyncView<NFSe>>(responseTask.Content.ReadAsStringAsync().Result.ToString());

                // On a failed status the server's error list is copied into a new NFSe, so callers
                // tell failure apart by checking Errors.
                if (responseTask.IsSuccessStatusCode)
                    return nfse.Data;
                else
                    return new NFSe() { Errors = nfse.Errors.ToList() };
            }
            catch (Exception)
            {
                return new NFSe() { Errors = new List<string>() { "Não foi possível enviar a NFS-e", "Verifique sua conexão com a internet e tenta novamente" } };
            }
        }

        public async Task<FileView> GetPDFBySaleId(Guid saleId)
        {
            try
            {
                string url = $"{EndPoint.NFSe}/pdf?saleId={saleId}";
                // The API answers with file metadata; the PDF itself is then downloaded from the
                // formatted link by ServiceFile.
                var responseTask = await _httpClient.GetAsync(url);
                var file = JsonConvert.DeserializeObject<SyncView<FileView>>(responseTask.Content.ReadAsStringAsync().Result);
                if (responseTask.IsSuccessStatusCode)
                {
                    var rs = await _serviceFile.SaveDocument(new Uri(file.Data.Pdf.FormatLinkURL()), ETypeFile.PDF);
                    // The returned FileView carries the same formatted link the document was
                    // fetched from.
                    rs.Pdf = file.Data.Pdf.FormatLinkURL();
                    return rs;
                }
                // A failed status shows an alert and falls through to the HasError result below;
                // an exception returns HasError without any alert.
                await _messages.Show("Ocorreu um erro. Tente novamente", true, ETypeAlert.Error, 1);
            }
            catch (Exception)
            {
                return new FileView() { HasError = true };
            }
            return new FileView() { HasError = true };
        }

        public async Task<FileView> GetPDFByNFSeId(Guid nfseId)
        {
            try
            {
                // Same flow as GetPDFBySaleId, but the files are looked up by the NFS-e id instead
                // of the sale id.
                string url = $"{EndPoint.NFSe}/get-files-by-nfseid?nfseId={nfseId}"; 
                var responseTask = await _httpClient.GetAsync(url);
                var file = JsonConvert.DeserializeObject<SyncView<FileView>>(responseTask.Content.ReadAsStringAsync().Result);
                if (responseTask.IsSuccessStatusCode)
                {
                    var rs = await _serviceFile.SaveDocument(new Uri(file.Data.Pdf.FormatLinkURL()), ETypeFile.PDF);
                    rs.Pdf = file.Data.Pdf.FormatLinkURL();
                    return rs;
                }
                await _messages.Show("Ocorreu um erro. Tente novamente", true, ETypeAlert.Error, 1);
            }
            catch (Exception)
            {
                return new FileView() { HasError = true };
            }
            return new FileView() { HasError = true };
        }

        public async Task<Sale> GetToPrint(Guid nfseId)
        {
            string uriActionString = $"{EndPoint.NFSe}/bo/detail/print?nfseId={nfseId}";
            HttpResponseMessage responseTask = await _httpClient.GetAsync(uriActionString);
            // No try block, so exceptions reach the caller; a failed status logs the code, shows
            // an alert and yields an empty Sale.
            var viewResponse = JsonConvert.DeserializeObject<SyncView<Sale>>(responseTask.Content.ReadAsStringAsync().Result);
            if (responseTask.IsSuccessStatusCode)
                return viewResponse.Data;
            else
            {
                _repositoryLogApp.Add($"{responseTask.StatusCode}", EndPoint.NFSe);
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1);
            }
            return new Sale();
        }

        public async Task<SyncViewResponse> UpdateSequence(int sequence)
        {
            try
            {
                string url = $"{EndPoint.NFSe}/bo/update-sequence?nfseSequence={sequence}";
                // The new sequence travels in the query string, so the PUT has no body.
                HttpResponseMessage responseTask = await _httpClient.PutAsync(url, null);
                // The parsed body is returned whatever the HTTP status, so callers decide success
                // from its own fields.
                var rs = JsonConvert.DeserializeObject<SyncViewResponse>(responseTask.Content.ReadAsStringAsync().Result);
                return rs;
            }
            catch (Exception)
            {
                return new SyncViewResponse() { Errors = new List<string>() { "Não foi possível atualizar a sequência da NFS-e", "Verifique sua conexão com a internet e tenta novamente" } };
            }
        }

        #region PRIVATE METHODS
        /// <summary>
        /// Declared async void and not awaited; the only caller here passes false, so it raises the
        /// API error flag and logs without an alert.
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
