/*
 * Serves the accounts receivable screens through one static HttpClient whose Accept and bearer
 * headers each constructor resets. It covers a monthly dashboard, a future dashboard, a paged and
 * filtered release list, and detail views by receivable, release or client. It also posts and
 * deletes releases and fetches receipt and client resume PDFs. Most read methods catch failures
 * and return a fresh object with Errors set, while the post, delete and PDF methods let exceptions
 * reach the caller. GetListRelease also stores its endpoint and filter query in Session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using _belleno.Model.Financial;
using _belleno.Model.Financial.Resume;
using _belleno.Common;
using _belleno.Model.Global.Resume;
using Newtonsoft.Json;
using _belleno.Repository;
using static _belleno.Common.Enums;
using _belleno.Model.Global;

namespace _belleno.Service
{
    public class ServiceAccountsReceivableApi : ContentPage
    {
        private static HttpClient _httpClient = new HttpClient();
        protected Common.Messages _messages = new Common.Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        public ServiceAccountsReceivableApi()
        {
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The token is added without checking Session.ApplicationUser, so a logged-in user is
            // required before construction.
            _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
        }

        public async Task<InvoiceResumeFinancial> GetDashboard(int month, int year)
        {
            InvoiceResumeFinancial rs = new InvoiceResumeFinancial();
            try
            {
                // For month 3 and year 2024, the URL is the dashboard endpoint followed by
                // '?month=3&year=2024'.
                string uriActionString = string.Format("{0}?month={1}&year={2}", EndPoint.AccountsReceivableDashboard, month, year);
                var response = await _httpClient.GetAsync(uriActionString);
                var dataResult = JsonConvert.DeserializeObject<SyncView<InvoiceResumeFinancial>>(response.Content.ReadAsStringAsync().Result);
                // A failure status is not reported: the default empty InvoiceResumeFinancial is
                // returned with no Errors, and only exceptions fill Errors.
                if (response.IsSuccessStatusCode)
                {
                    rs = dataResult.Data;
                }
            }
            catch (Exception)
            {
                rs.Errors = new List<string>() { "Erro ao acessar a internet. Verifique sua conexão e tente novamnte" };
            }
            return rs;
        }

        /// <summary>
        /// There is no try/catch here, so network or parse exceptions reach the caller; a failure
        /// status yields an empty list.
        /// </summary>
        public async Task<IEnumerable<InvoiceResumeFinancial>> GetDashboardFuture()
        {
            List<InvoiceResumeFinancial> rs = new List<InvoiceResumeFinancial>();
            string uriActionString = EndPoint.AccountsReceivableDashboardFuture ?? "";
            var response = await _httpClient.GetAsync(uriActionString);
            var dataResult = JsonConvert.DeserializeObject<SyncView<List<InvoiceResumeFinancial>>>(response.Content.ReadAsStringAsync().Result);
            if (response.IsSuccessStatusCode)
            {
                rs = dataResult.Data;
            }
            return rs;
        }

        /// <summary>
        /// By default this requests page 1 of up to 1000 records of every receivable type, ordered
        /// by CreatedAt descending.
        /// </summary>
        public async Task<SyncViewAccountRelease> GetListRelease(int page = 1, ETypeReceivable typeReceivable = ETypeReceivable.All, DateTime? dateStart = null, DateTime? dateEnd = null, string filter = "", Guid? clientId = null, Guid? applicationUserReceivedId = null, string order = "CreatedAt", string direction = "DESC", int records = 1000)
        {
            SyncViewAccountRelease rs = new SyncViewAccountRelease();
            try
            {
                // Missing dates and ids become empty query values rather than being left out, so
                // every filter key is always present in the URL. Dates are sent in yyyy-MM-dd
                // form.
                var paramaterExtra1 = (dateStart != null ? string.Format("{0:yyyy-MM-dd}", dateStart) : "");
                var paramaterExtra2 = (dateEnd != null ? string.Format("{0:yyyy-MM-dd}", dateEnd) : "");
                var paramaterExtra3 = (clientId != null ? clientId.Value.ToString() : "");
                var paramaterExtra4 = (applicationUserReceivedId != null ? applicationUserReceivedId.Value.ToString() : "");

                // The receivable type is sent as the enum's integer value. The string starts with
                // '&' because it is appended after the paging parameters.
                string queryParameters = $"&filter={filter}&dateStart={paramaterExtra1}&dateEnd={paramaterExtra2}&typeReceivable={(int)typeReceivable}&clientId={paramaterExtra3}&applicationUserReceivedId={paramaterExtra4}";
                // The filter string and endpoint are written to Session before the request, so
                // they are stored even if the request then fails.
                Session.EndPointCurrentParamaters = queryParameters; ;
                Session.EndPointCurrent = EndPoint.AccountsReceivableListRelease;

                // With page 2 and the other defaults, the URL is the release-list endpoint plus
                // '?records=1000&page=2&order=CreatedAt&direction=DESC' followed by the filter
                // string.
                string uriActionString = string.Format("{0}?records={1}&page={2}&order={3}&direction={4}{5}", EndPoint.AccountsReceivableListRelease, records, page, order, direction, queryParameters);
                var response = await _httpClient.GetAsync(uriActionString);
                // The whole body deserialises to SyncViewAccountRelease rather than a Data
                // wrapper. On a failure status only its Errors are kept.
                var dataResult = JsonConvert.DeserializeObject<SyncViewAccountRelease>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                    rs = dataResult;
                else
                {
                    rs.Errors = dataResult.Errors;
                }
            }
            catch
            {
                rs.Errors = new List<string>() { "Ocorreu um erro ao pesquisar os dados. Tente novamente" };
            }
            return rs;
        }

        public async Task<AccountsReceivable> GetListDetail(Guid accountsReceivableId)
        {
            var rs = new AccountsReceivable();
            try
            {
                // The three detail lookups share one pattern: the data on success, the server's
                // errors on a failure status, and a fixed retry message on any exception.
                string uriActionString = string.Format("{0}?accountsReceivableId={1}", EndPoint.AccountsReceivableListDetail, accountsReceivableId);
                var response = await _httpClient.GetAsync(uriActionString);
                var dataResult = JsonConvert.DeserializeObject<SyncView<AccountsReceivable>>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                {
                    rs = dataResult.Data;
                }
                else
                {
                    rs.Errors = dataResult.Errors;
                }
            }
            catch
            {
                rs.Errors = new List<string>() { "Ocorreu um erro ao pesquisar os dados. Tente novamente" };
            }
            return rs;
        }

        public async Task<AccountsReceivableRelease> GetListDetailRelease(string accountsReceivableReleaseId)
        {
            var rs = new AccountsReceivableRelease();
            try
            {
                string uriActionString = $"{EndPoint.AccountsReceivableListReleaseDetail}?accountsReceivableReleaseId={accountsReceivableReleaseId}";
                var response = await _httpClient.GetAsync(uriActionString);
                var dataResult = JsonConvert.DeserializeObject<SyncView<AccountsReceivableRelease>>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                {
                    rs = dataResult.Data;
                }
                else
                {
                    rs.Errors = dataResult.Errors;
                }
            }
            catch
            {
                rs.Errors = new List<string>() { "Ocorreu um erro ao pesquisar os dados. Tente novamente" };
            }
            return rs;
        }

        public async Task<CleintAccountsReceivablePendency> GetListDetailByClientId(Guid clientId)
        {
            var rs = new CleintAccountsReceivablePendency();
            try
            {
                // The client route is formed by appending '-client' to the detail endpoint path,
                // before the query string.
                string uriActionString = $"{EndPoint.AccountsReceivableListDetail}-client?clientId={clientId}";
                var response = await _httpClient.GetAsync(uriActionString);
                var dataResult = JsonConvert.DeserializeObject<SyncView<CleintAccountsReceivablePendency>>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                {
                    rs = dataResult.Data;
                }
                else
                {
                    rs.Errors = dataResult.Errors;
                }
            }
            catch
            {
                rs.Errors = new List<string>() { "Ocorreu um erro ao pesquisar os dados. Tente novamente" };
            }
            return rs;
        }

        public async Task<SyncViewResponse> PostNewRelease(AccountsReceivableRelease accountsReceivableRelease)
        {
            // Only the release id, amount, description, received and scheduled dates and payment
            // form are sent. The server's SyncViewResponse is returned as is for the caller to
            // inspect.
            var objJson = new
            {
                AccountsReceivableReleaseId = accountsReceivableRelease.AccountsReceivableReleaseId,
                ValueReceived = accountsReceivableRelease.ValueReceived,
                Description = accountsReceivableRelease.Description,
                DateReceived = accountsReceivableRelease.DateReceived,
                FormPaymentId = accountsReceivableRelease.FormPaymentId,
                DateScheduled = accountsReceivableRelease.DateScheduled,
            };

            string uriJson = objJson.JsonSerialize();
            StringContent content = new StringContent(uriJson, Encoding.UTF8, "application/json");
            var uriActionString = EndPoint.AccountsReceivableRelease ?? "";
            // There is no status check or catch: a failure status returns whatever the body parses
            // to, and exceptions propagate.
            var response = await _httpClient.PostAsync(uriActionString, content);
            var dataResult = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);
            return dataResult;
        }

        public async Task<SyncViewResponse> DeleteReleaseTotal(Guid accountsReceivableReleaseId)
        {
            // Both delete methods send the release id as a query value. This one targets the
            // '/delete-total' sub-path, while DeleteRelease uses the base release endpoint.
            string uriActionString = string.Format("{0}/delete-total?accountsReceivableReleaseId={1}", EndPoint.AccountsReceivableRelease, accountsReceivableReleaseId);
            var response = await _httpClient.DeleteAsync(uriActionString);
            var rs = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);
            return rs;
        }

        public async Task<SyncViewResponse> DeleteRelease(Guid accountsReceivableReleaseId)
        {
            // This has the same request shape as DeleteReleaseTotal, but on the plain release
            // path.
            string uriActionString = $"{EndPoint.AccountsReceivableRelease}?accountsReceivableReleaseId={accountsReceivableReleaseId}";
            var response = await _httpClient.DeleteAsync(uriActionString);
            var rs = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);
            return rs;
        }

        public async Task<FileView> GetPDF(Guid accountsReceivableReleaseId)
        {
            string uriActionString = $"{EndPoint.AccountsReceivable}/print-receipt?accountsReceivableReleaseId={accountsReceivableReleaseId}";
            ServiceFile _serviceFile = new ServiceFile();
            var response = await _httpClient.GetAsync(uriActionString);
            // Data holds a file location string, not the PDF content. A failure status returns a
            // FileView with HasError set instead of throwing.
            var rs = JsonConvert.DeserializeObject<SyncView<string>>(response.Content.ReadAsStringAsync().Result);
            if (response.IsSuccessStatusCode)
            {
                // Spaces are removed and backslashes become forward slashes before the Uri is
                // parsed, so text like 'docs\a b.pdf' becomes 'docs/ab.pdf'. The Uri is then
                // handed to ServiceFile.SaveDocument as a PDF.
                Uri uri = new Uri(rs.Data.Replace(" ", "").Replace('\\', '/'));
                var fileView = await _serviceFile.SaveDocument(uri, ETypeFile.PDF);
                return fileView;
            }
            else
                return new FileView() { HasError = true };
        }

        public async Task<FileView> GetPDFResume(Guid clientId)
        {
            // This requests the client resume with sendMailToClient fixed to false. Handling of
            // the returned location is the same as in GetPDF.
            string uriActionString = $"{EndPoint.AccountsReceivable}/print-resume-send-mail?clientId={clientId}&sendMailToClient=false";
            ServiceFile _serviceFile = new ServiceFile();
            var response = await _httpClient.GetAsync(uriActionString);
            var rs = JsonConvert.DeserializeObject<SyncView<string>>(response.Content.ReadAsStringAsync().Result);
            if (response.IsSuccessStatusCode)
            {
                Uri uri = new Uri(rs.Data.Replace(" ", "").Replace('\\', '/'));
                var fileView = await _serviceFile.SaveDocument(uri, ETypeFile.PDF);
                return fileView;
            }
            else
                return new FileView() { HasError = true };
        }
    }
}
