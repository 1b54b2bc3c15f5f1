/*
 * Downloads brand records for the session's last-sync point and upserts them locally, and sends
 * one brand to the server to be created or updated. Every instance shares one static HttpClient
 * whose default headers each constructor rebuilds, so all requests carry the token of whoever was
 * in session when the latest instance was built. GetBrand reports the outcome as a bool, while
 * PostPutBrand returns the same brand with its Errors list filled on failure.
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
    public class ServiceBrandApi : ContentPage
    {
        #region Atributos
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        /// <summary>
        /// Static, so header changes made by any constructor apply to requests from every instance.
        /// </summary>
        private static HttpClient _httpClient = new HttpClient();
        #endregion

        #region Construtores
        public ServiceBrandApi()
        {
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            // Clear also drops the Accept and Authorization headers set by an earlier instance;
            // with no user in session, requests go out with no Authorization header at all.
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (Session.ApplicationUser != null)
                _httpClient.DefaultRequestHeaders.Add(name: "Authorization", value: "Bearer " + Session.ApplicationUser.AccessToken);
        }
        #endregion

        #region Métodos
        public async Task<bool> GetBrand()
        {
            // The session's last-sync value is concatenated straight onto the brand endpoint, with
            // no separator added here.
            var uriActionString = EndPoint.Brand + Session.Dashboard.LastSyncSincWeb;
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                if (response.IsSuccessStatusCode)
                {
                    SyncView<IEnumerable<Brand>> result = JsonConvert.DeserializeObject<SyncView<IEnumerable<Brand>>>(response.Content.ReadAsStringAsync().Result);

                    // A null payload returns false, as do HTTP failures and exceptions; a stored
                    // or empty list returns true.
                    if (result.Data == null)
                        return false;

                    // An empty list skips the repository but still counts as success.
                    if (result.Data.Any())
                    {
                        Repository<Brand> repositoryBrand = new Repository<Brand>();

                        foreach (var brand in result.Data)
                            repositoryBrand.AddOrUpdate(entity: brand, isSyncProcess: true);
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

        public async Task<Brand> PostPutBrand(Brand obj)
        {
            try
            {
                // Errors are cleared first, so an empty list after the call means the server
                // reported success.
                obj.Errors.Clear();
                string uriActionString = EndPoint.Brand + "/bo";

                // Only these four fields are sent; POST and PUT share the same "/bo" URI and body,
                // and New picks the verb.
                var jBrand = new { obj.CompanyId, obj.CreatedAt, obj.BrandId, obj.Name };
                var jsondata = jBrand.JsonSerialize();
                StringContent content = new StringContent(jsondata, Encoding.UTF8, "application/json");

                HttpResponseMessage response;
                if (obj.New)
                    response = await _httpClient.PostAsync(uriActionString, content);
                else
                    response = await _httpClient.PutAsync(uriActionString, content);
                var result = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());

                // The outcome comes from the body's Success flag, not from the HTTP status code.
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
                // Any exception, including a body that fails to deserialize, sets the sync error
                // flag and replaces Errors with two fixed messages instead of throwing.
                Session.StatusSync.ErrorApi = true;
                List<string> errors = new List<string>() { "Não foi possível cadastrar / atualizar", "Verifique sua conexão com a internet e tente novamente" };
                obj.Errors = errors;
                return obj;
            }
        }

        /// <summary>
        /// async void, so the caller does not wait; the flag and log entry are set before any
        /// await, and the alert appears only when requested, which the one caller here does not do.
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
