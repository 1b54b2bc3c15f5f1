/*
 * Looks up an address by postal code on the server and returns it as a PostalCodeView. Problems
 * are shown to the user as alerts rather than returned, so on any failure the caller gets an
 * unfilled view.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServicePostalCodeApi : ContentPage
    {
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        /// <summary>
        /// Static, so the client passed to or built by the most recent constructor is the one used
        /// by every instance.
        /// </summary>
        private static HttpClient _httpClient;

        /// <summary>
        /// Passing an HttpClient lets a caller supply its own client. Without one, a JSON client is
        /// built whose Authorization header reads Session.ApplicationUser, which must be non-null
        /// here.
        /// </summary>
        public ServicePostalCodeApi(HttpClient httpClient = null)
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
        /// The result is valid only when PostalCodeIsValid was set to true; every failure path
        /// returns the freshly constructed view.
        /// </summary>
        public async Task<PostalCodeView> FindPostalCode(string postalCode)
        {
            PostalCodeView postalCodeAPI = new PostalCodeView();
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // Hyphens are removed before the query is built, so "01310-100" is sent as
                    // postalCode=01310100.
                    string action = EndPoint.GetPostalCode + "?postalCode=" + postalCode.Replace("-", "");

                    var response = await _httpClient.GetAsync(action);
                    if (response.IsSuccessStatusCode)
                    {
                        string content = response.Content.ReadAsStringAsync().Result;
                        SyncView<PostalCodeView> rs = JsonConvert.DeserializeObject<SyncView<PostalCodeView>>(content);
                        postalCodeAPI = rs.Data;
                        // The flag is set on the server's object, marking it as found; this is the
                        // only place it becomes true.
                        postalCodeAPI.PostalCodeIsValid = true;
                    }
                    else
                    {
                        await _messages.Show("CEP não localizado. Informe os dados manualmente ou tente novamente", true, ETypeAlert.Error);
                    }
                }
                else
                {
                    await _messages.Show("Sem internet. Verifique sua conexão e tente novamente", true, ETypeAlert.Error);
                }
            }
            catch (Exception ex)
            {
                await _messages.Show("Erro ao tentar localizar o CEP", true, ETypeAlert.Error);
            }
            return postalCodeAPI;
        }
    }
}
