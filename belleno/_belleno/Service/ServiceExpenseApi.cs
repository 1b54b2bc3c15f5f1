/*
 * Wraps the online API's expense endpoints in async methods: a paged, filtered list, a detail
 * fetch, a delete and a combined create/update. Every request goes through one shared HttpClient
 * and is parsed as JSON. On a failed status, the reads and the delete log the status code through
 * RepositoryLogApp and show an error alert. They then return the empty model created at the start.
 * PostPutExpense instead hands the caller's own object back with Errors filled.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial.Resume;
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

    public class ServiceExpenseApi : ContentPage
    {
        protected readonly Common.Messages _messages = new Common.Messages();
        /// <summary>
        /// Static, so it is shared by every instance, and each constructor run replaces it for all
        /// of them.
        /// </summary>
        static HttpClient _httpClient = new HttpClient();
        protected readonly RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        /// <summary>
        /// With no client passed, this builds one with cleared headers, JSON Accept and the bearer
        /// token read from Session.ApplicationUser, which must then be non-null. A client that is
        /// passed in is stored without any headers added.
        /// </summary>
        public ServiceExpenseApi(HttpClient httpClient = null)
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

        public async Task<SyncViewExpense> GetList(int page = 1, DateTime? dateStart = null, DateTime? dateEnd = null, string filter = "", string order = "CreatedAt", string direction = "DESC", int records = 15)
        {
            var rs = new SyncViewExpense();
            try
            {
                // A missing date still sends its parameter, with an empty value, rather than
                // dropping it from the query.
                string dateStartURL = dateStart.HasValue ? string.Format("{0:yyyy-MM-dd}", dateStart) : "";
                string dateEndURL = dateEnd.HasValue ? string.Format("{0:yyyy-MM-dd}", dateEnd) : "";
                // With every default, this asks for page 1 with 15 records ordered by CreatedAt
                // DESC, with empty filter and date parameters.
                var uri = $"{_belleno.Common.EndPoint.ExpenseOnline}/bo?records={records}&page={page}&order={order}&direction={direction}&filter={filter}&dateStart={dateStartURL}&dateEnd={dateEndURL}";
                var response = await _httpClient.GetAsync(uri);
                // The body is parsed before the status is checked, so a body that is not JSON
                // throws into the catch below, which logs a fixed text and shows the same alert.
                var json = JsonConvert.DeserializeObject<SyncViewExpense>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                    rs = json;
                else
                {
                    _repositoryLogApp.Add($"{response.StatusCode}", _belleno.Common.EndPoint.ExpenseOnline);
                    await _messages.Show(msg: "Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", error: true, typeAlert: ETypeAlert.Error, timeSnack: 1, cancel: true);
                }
            }
            catch (Exception)
            {
                _repositoryLogApp.Add("Erro ao listar os boletos", _belleno.Common.EndPoint.ExpenseOnline);
                await _messages.Show(msg: "Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", error: true, typeAlert: ETypeAlert.Error, timeSnack: 1, cancel: true);
            }
            return rs;
        }

        /// <summary>
        /// Returns the expense from the SyncView wrapper's Data. There is no try/catch here, so
        /// network and parse exceptions reach the caller.
        /// </summary>
        public async Task<ExpenseView> GetDetail(Guid expenseId)
        {
            var rs = new ExpenseView();
            var uri = $"{_belleno.Common.EndPoint.ExpenseOnline}/bo/detail?expenseId={expenseId}";
            var response = await _httpClient.GetAsync(uri);
            var json = JsonConvert.DeserializeObject<SyncView<ExpenseView>>(response.Content.ReadAsStringAsync().Result);
            if (response.IsSuccessStatusCode)
                rs = json.Data;
            else
            {
                _repositoryLogApp.Add($"{response.StatusCode}", _belleno.Common.EndPoint.ExpenseOnline);
                await _messages.Show(msg: "Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", error: true, typeAlert: ETypeAlert.Error, timeSnack: 1, cancel: true);
            }
            return rs;
        }

        /// <summary>
        /// The result is a fresh ExpenseView whatever the outcome. Only on a failed status does it
        /// carry the server's Errors, which must be non-null because ToList is called on them.
        /// </summary>
        public async Task<ExpenseView> DeleteExpense(Guid expenseId)
        {
            var rs = new ExpenseView();
            var uri = $"{_belleno.Common.EndPoint.ExpenseOnline}/bo?expenseId={expenseId}";
            var response = await _httpClient.DeleteAsync(uri);

            var json = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);
            if (!response.IsSuccessStatusCode)
            {
                rs.Errors = json.Errors.ToList();
                _repositoryLogApp.Add($"{response.StatusCode}", _belleno.Common.EndPoint.ExpenseOnline);
                await _messages.Show(msg: "Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", error: true, typeAlert: ETypeAlert.Error, timeSnack: 1, cancel: true);
            }
            return rs;
        }

        /// <summary>
        /// POST & PUT
        /// </summary>
        public async Task<ExpenseListView> PostPutExpense(ExpenseListView obj)
        {
            try
            {
                string uriActionString = $"{_belleno.Common.EndPoint.ExpenseOnline}/bo";
                // Only these six fields are sent, so other members of obj never reach the server.
                var paramString = new
                {
                    expenseId = obj.ExpenseId,
                    typeExpenseId = obj.TypeExpenseId,
                    details = obj.Details,
                    releaseDate = obj.ReleaseDate,
                    value = obj.Value,
                    applicationUserId = obj.ApplicationUserId
                };
                var jsonp = paramString.JsonSerialize();
                var content = new StringContent(jsonp, Encoding.UTF8, "application/json");
                HttpResponseMessage response;
                // obj.New picks POST for a new expense and PUT for an existing one, and both use
                // the same /bo address and body.
                if (obj.New)
                    response = await _httpClient.PostAsync(uriActionString, content);
                else
                    response = await _httpClient.PutAsync(uriActionString, content);
             
                var json = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());
                // Success is read from the body rather than the HTTP status. When it is not true,
                // the errors are logged against the /bo address and copied into obj.Errors.
                if (json.Success == true)
                    return obj;
                else
                {
                    _repositoryLogApp.Add(json.Errors, uriActionString);
                    obj.Errors = json.Errors.ToList();
                    return obj;
                }
            }
            catch (Exception)
            {
                // Any exception, whether network or parse, is returned as these two messages in
                // obj.Errors, with no log entry or alert.
                var errors = new List<string>() { "Não foi possível atualizar / cadastrar", "Verifique sua conexão com a internet e tente novamente" };

                obj.Errors = errors;
                return obj;
            }
        }
    }
}
