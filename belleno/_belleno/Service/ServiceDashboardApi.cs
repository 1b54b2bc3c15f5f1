/*
 * Fetches the online dashboard from a caller-given URL and keeps the latest copy in local storage,
 * returning either that data or a failure object with Success set to false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using _belleno.Common;
using _belleno.Model.Global.Resume;
using static _belleno.Common.Enums;
using _belleno.Repository;

namespace _belleno.Service
{
    public class ServiceDashboardApi : ContentPage
    {
        #region Atributos
        protected Messages _messages = new Messages();
        /// <summary>
        /// Static, so each constructor replaces the client used by every instance.
        /// </summary>
        private static HttpClient _httpClient;
        #endregion

        #region Construtores
        /// <summary>
        /// The caller's HttpClient is required and has its default headers rewritten in place,
        /// which affects any other code sharing it.
        /// </summary>
        public ServiceDashboardApi(HttpClient httpClient)
        {
            _httpClient = httpClient;
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (Session.ApplicationUser != null)
                _httpClient.DefaultRequestHeaders.Add(name: "Authorization", value: "Bearer " + Session.ApplicationUser.AccessToken);
        }
        #endregion

        #region Métodos
        public async Task<DashboardViewOnlineView> GetDashboardOnline(string url)
        {
            try
            {
                var response = await _httpClient.GetAsync(url);
                // The body is parsed before the status check, so an unparsable body lands in the
                // catch whatever the status.
                SyncView<DashboardViewOnlineView> result = JsonConvert.DeserializeObject<SyncView<DashboardViewOnlineView>>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                {
                    var repositoryDashboardView = new Repository<DashboardViewOnlineView>();
                    // The no-argument Delete runs before Add, so the previous stored dashboard is
                    // cleared before the new one is saved.
                    repositoryDashboardView.Delete();
                    repositoryDashboardView.Add(entity: result.Data, isSyncProcess: true);
                    return result.Data;
                }
                else
                    return new DashboardViewOnlineView() { Success = false, Errors = new List<string>() { "Não foi possível carregar os dados" } };
            }
            catch (Exception)
            {
                return new DashboardViewOnlineView() { Success = false, Errors = new List<string>() { "Não foi possível carregar os dados" } };
            }
        }
        #endregion
    }
}
