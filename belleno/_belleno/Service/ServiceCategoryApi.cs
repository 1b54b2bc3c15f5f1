/*
 * Fetches categories for the session's last-sync point and upserts them locally, and posts or puts
 * a single category to the server. One static HttpClient serves all instances, and each
 * constructor resets its default headers, so the latest instance decides the bearer token every
 * request sends. GetCategory turns the outcome into a bool; PostPutCategory always returns the
 * category it was given, using its Errors list to carry failures back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Text;
using Xamarin.Forms;
using Newtonsoft.Json;
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Repository;
using _belleno.Model.Global.Resume;
using static _belleno.Common.Enums;

namespace _belleno.Service
{
    public class ServiceCategoryApi: ContentPage
    {
        #region Atributos
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        /// <summary>
        /// Shared across instances because it is static; building a new ServiceCategoryApi rewrites
        /// the headers seen by older ones.
        /// </summary>
        private static HttpClient _httpClient = new HttpClient();
        #endregion

        #region Construtores
        public ServiceCategoryApi()
        {
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            // Clearing removes the previous Authorization header too, so when no user is in
            // session the requests are anonymous.
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (Session.ApplicationUser != null)
                _httpClient.DefaultRequestHeaders.Add(name: "Authorization", value: "Bearer " + Session.ApplicationUser.AccessToken);
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Returns false when the payload is null, and on HTTP failures (logged) and exceptions
        /// (flagged).
        /// </summary>
        public async Task<bool> GetCategory()
        {
            // The last-sync value from the dashboard session is appended to the category endpoint
            // as plain text.
            var uriActionString = EndPoint.Category + Session.Dashboard.LastSyncSincWeb;
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                if (response.IsSuccessStatusCode)
                {
                    SyncView<IEnumerable<Category>> result = JsonConvert.DeserializeObject<SyncView<IEnumerable<Category>>>(response.Content.ReadAsStringAsync().Result);

                    if (result.Data == null)
                        return false;

                    // An empty list leaves the repository untouched yet still returns true.
                    if (result.Data.Any())
                    {
                        Repository<Category> repositoryCategory = new Repository<Category>();

                        foreach (var category in result.Data)
                            repositoryCategory.AddOrUpdate(entity: category, isSyncProcess: true);
                    }
                    return true;
                }
                else
                    _repositoryLogApp.Add(response.Content.ReadAsStringAsync().Result.ToString() ?? "", uriActionString);
            }
            catch (Exception ex)
            {
                ExceptionLog(ex: ex, showMessageError: false, uriActionString: uriActionString);
            }
            return false;
        }

        public async Task<Category> PostPutCategory(Category obj)
        {
            try
            {
                // Stale errors from a previous call are removed before anything else, so the list
                // reflects only this request.
                obj.Errors.Clear();
                string uriActionString = EndPoint.Category + "/bo";

                // The body sends only these four fields; the same "/bo" URI is used for both
                // verbs.
                var content = new { obj.CompanyId, obj.CreatedAt, obj.CategoryId, obj.Name };
                var jsondata = content.JsonSerialize();
                StringContent userContent = new StringContent(jsondata, Encoding.UTF8, "application/json");

                HttpResponseMessage response;
                // New chooses POST for creation and PUT for an update.
                if (obj.New)
                    response = await _httpClient.PostAsync(uriActionString, userContent);
                else
                    response = await _httpClient.PutAsync(uriActionString, userContent);

                var result = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());
                // Success is read from the response body rather than from the HTTP status.
                if (result.Success)
                    return obj;
                else
                {
                    _repositoryLogApp.Add(result.Errors, uriActionString);
                    obj.Errors = result.Errors.ToList();
                    return obj;
                }
            }
            catch
            {
                // A network failure or an unreadable body ends here: the sync error flag is raised
                // and Errors gets two fixed messages, so the method never throws.
                Session.StatusSync.ErrorApi = true;
                List<string> errors = new List<string>() { "Não foi possível cadastrar / atualizar", "Verifique sua conexão com a internet e tente novamente" };
                obj.Errors = errors;
                return obj;
            }
        }

        /// <summary>
        /// Runs as async void, so the caller does not wait; the flag and log entry are written
        /// before any await, and the alert shows only if asked for, which the caller here does not
        /// do.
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
