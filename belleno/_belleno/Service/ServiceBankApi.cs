/*
 * Fetches the list of banks from the web API through a static HttpClient. Each constructor call
 * resets that client's headers to a JSON Accept header plus the session's Bearer token. GetBank
 * returns the server's data on success. On an error status it shows the joined error messages in
 * an alert and returns an empty list. On any exception it returns an empty list without an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial;
using _belleno.Repository;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceBankApi : ContentPage
    {
        private static HttpClient _httpClient = new HttpClient();
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        public ServiceBankApi()
        {
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            // Clear runs before the two Add calls, so building another instance over the shared
            // static client still leaves one Authorization header, carrying the current token.
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
        }

        public async Task<IEnumerable<Bank>> GetBank()
        {
            var uriActionString = EndPoint.Bank ?? "" ;
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                var jsonRetorno = JsonConvert.DeserializeObject<Model.Global.Resume.SyncView<IEnumerable<Bank>>>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode)
                    return jsonRetorno.Data;

                await _messages.Show(string.Join(",", jsonRetorno.Errors.ToArray()) ?? "", true, ETypeAlert.Error);
                return new List<Bank>();
            }
            catch (Exception)
            {
                return new List<Bank>();
            }
        }

    }
}
