/*
 * Reads and manages sales already stored on the server: a paged history, one sale's detail, a
 * client's last sale, deletion, and a PDF copy. Every call uses the static HttpClient set by the
 * most recently built instance. The read methods catch exceptions and return an object that
 * carries an Errors list. Delete and GetPDF let exceptions reach the caller. Some failures are
 * written to the local app log and some also show an alert.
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
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceSaleHistoryApi : ContentPage
    {
        protected Common.Messages _messages = new Common.Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        /// <summary>
        /// Static, and every construction replaces it, so all instances use the client passed to,
        /// or built by, the last constructor.
        /// </summary>
        private static HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// A client passed in is used as given. When none is passed, a new one is built with a JSON
        /// accept header and the signed-in user's bearer token, which requires
        /// Session.ApplicationUser to be set.
        /// </summary>
        public ServiceSaleHistoryApi(HttpClient httpClient = null)
        {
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

        /// <summary>
        /// <see cref="List API"/> endpoint.
        /// </summary>
        public async Task<SyncViewPaging<List<Sale>>> GetList(int page = 1, DateTime? dateStart = null, DateTime? dateEnd = null, string filter = "", Guid? clientId = null, Guid? typeSaleId = null, string order = "CreatedAt", string direction = "DESC", int records = 15)
        {
            var rs = new SyncViewPaging<List<Sale>>();

            try
            {
                // Missing dates and ids become empty strings, so every parameter is always present
                // in the query. Dates are sent as year-month-day with no time part.
                var dateStartStr = dateStart.HasValue ? String.Format("{0:yyyy-MM-dd}", dateStart) : "";
                var dateEndnStr = dateEnd.HasValue ? String.Format("{0:yyyy-MM-dd}", dateEnd) : "";
                var clientIdStr = clientId.HasValue ? clientId.Value.ToString() : "";
                var typeSaleIdStr = typeSaleId.HasValue ? typeSaleId.Value.ToString() : "";

                // For example, page 2 with the other defaults yields
                // records=15&page=2&order=CreatedAt&direction=DESC, with empty filter, date,
                // client and type values.
                string uriActionString = $"{EndPoint.SaleHistory}?records={records}&page={page}&order={order}&direction={direction}&filter={filter}&dateStart={dateStartStr}&dateEnd={dateEndnStr}&clientId={clientIdStr}&typeSaleId={typeSaleIdStr}";

                var responseMessage = await _httpClient.GetAsync(uriActionString);
                // The body is parsed before the status is checked, so on an error status the
                // caller still receives whatever the server's body held.
                rs = JsonConvert.DeserializeObject<SyncViewPaging<List<Sale>>>(responseMessage.Content.ReadAsStringAsync().Result);
                if (!responseMessage.IsSuccessStatusCode)
                {
                    // An error status flags the sync status, logs the status code and shows an
                    // alert, then returns the parsed response, so callers have to inspect it
                    // themselves.
                    Session.StatusSync.ErrorApi = true;
                    _repositoryLogApp.Add($"{responseMessage.StatusCode}", EndPoint.SaleHistory);
                    await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1, true);
                    return rs;
                }

                return rs;
            }
            catch (Exception ex)
            {
                // A network or parse failure returns an object with one generic message instead of
                // throwing.
                rs.Errors = new List<string>() { "Erro ao obter os dados. Verifique sua conexão e tente novamnte" };
                return rs;
            }
        }

        /// <summary>
        /// <see cref="Detail API"/> endpoint.
        /// </summary>
        public async Task<Sale> GetDetail(Guid saleId)
        {
            var rs = new Sale();

            try
            {
                string uriActionString = $"{EndPoint.SaleHistoryDetail}?saleId={saleId}";

                var responseMessage = await _httpClient.GetAsync(uriActionString);
                // On success the server's Sale replaces the empty one. Otherwise the server's
                // errors are attached to an empty Sale, so callers tell the two outcomes apart by
                // its Errors.
                var result = JsonConvert.DeserializeObject<SyncView<Sale>>(responseMessage.Content.ReadAsStringAsync().Result);

                if (responseMessage.IsSuccessStatusCode)
                {
                    rs = result.Data;
                    return rs;
                }

                rs.Errors = result.Errors.ToList();
                return rs;
            }
            catch (Exception ex)
            {
                rs.Errors = new List<string>() { "Erro ao obter os dados. Verifique sua conexão e tente novamnte" };
                return rs;
            }
        }

        public async Task<Sale> GetLastSaleByClientId(Guid clientId)
        {
            var rs = new Sale();

            try
            {
                // Uses the same detail endpoint as GetDetail, queried by clientId instead of
                // saleId.
                string uriActionString = $"{EndPoint.SaleHistoryDetail}?clientId={clientId}";

                var responseMessage = await _httpClient.GetAsync(uriActionString);
                var result = JsonConvert.DeserializeObject<SyncView<Sale>>(responseMessage.Content.ReadAsStringAsync().Result);

                if (responseMessage.IsSuccessStatusCode)
                {
                    rs = result.Data;
                    return rs;
                }
                
                rs.Errors = result.Errors.ToList();
            }
            catch
            {
                rs.Errors = new List<string>() { "Erro ao obter os dados. Verifique sua conexão e tente novamnte" };
            }

            return rs;
        }

        /// <summary>
        /// <see cref="Delete API"/> endpoint.
        /// </summary>
        public async Task<SyncViewResponse> Delete(Guid saleId)
        {
            // Not wrapped in try/catch, so network and parse exceptions reach the caller.
            string uriActionString = $"{EndPoint.SaleAddOnline}?saleId={saleId}";
            var responseMessage = await _httpClient.DeleteAsync(uriActionString);
            var rs = JsonConvert.DeserializeObject<SyncViewResponse>(responseMessage.Content.ReadAsStringAsync().Result);
            return rs;
        }

        public async Task<FileView> GetPDF(Guid saleId)
        {
            string uriActionString = $"{EndPoint.SaleAddOnlinePDF}/print?saleId={saleId}";
            ServiceFile serviceFile = new ServiceFile();

            var responseMessage = await _httpClient.GetAsync(uriActionString);
            var result = JsonConvert.DeserializeObject<SyncView<string>>(responseMessage.Content.ReadAsStringAsync().Result);

            if (responseMessage.IsSuccessStatusCode)
            {
                // The server returns a file location as text. Spaces are removed and backslashes
                // become forward slashes so that it parses as a Uri, and the file is then
                // downloaded and saved as a PDF.
                Uri uri = new Uri(result.Data.Replace(" ", "").Replace('\\', '/'));
                var rs = await serviceFile.SaveDocument(uri, ETypeFile.PDF);
                return rs;
            }

            // On an error status nothing is saved: the status code is logged, an alert is shown,
            // and a FileView with HasError set is returned. Exceptions are not caught in this
            // method.
            _repositoryLogApp.Add($"{responseMessage.StatusCode}", EndPoint.SaleAddOnline);
            await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360", true, ETypeAlert.Error, 1, true);
            return new FileView { HasError = true };
        }
    }
}
