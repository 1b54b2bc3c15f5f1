/*
 * Fetches the bank account list from the AccountBank endpoint with a static HttpClient, stores
 * each returned record in the local Repository<AccountBank>, and returns the list. On a failure
 * status it sets Session.StatusSync.ErrorApi, logs the status code against the endpoint, shows an
 * alert and returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using _belleno.Model.Financial;
using _belleno.Common;
using _belleno.Model.Global.Resume;
using Newtonsoft.Json;
using _belleno.Repository;
using static _belleno.Common.Enums;

namespace _belleno.Service
{
    public class ServiceAccountBankApi : ContentPage
    {
        private static HttpClient _httpClient = new HttpClient();
        protected Common.Messages _messages = new Common.Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        public ServiceAccountBankApi()
        {
            // The client is static, so each construction clears and rebuilds the default headers
            // of the one client shared by all instances. The bearer token from the latest
            // construction is the one sent, and no token is added when no user is logged in.
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (Session.ApplicationUser != null)
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);

        }

        public async Task<List<AccountBank>> Get()
        {
            var rs = new List<AccountBank>();
            string uriActionString = EndPoint.AccountBank ?? "";
            var response = await _httpClient.GetAsync(uriActionString);
            var dataResult = JsonConvert.DeserializeObject<SyncView<List<AccountBank>>>(response.Content.ReadAsStringAsync().Result);
            if (response.IsSuccessStatusCode)
            {
                rs = dataResult.Data;

                var repository = new Repository.Repository<AccountBank>();
                foreach (var item in dataResult.Data)
                    repository.AddOrUpdate(item, true);
            }
            else
            {
                Session.StatusSync.ErrorApi = true;
                _repositoryLogApp.Add($"{response.StatusCode}", EndPoint.AccountBank);
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)");
            }
            return rs;
        }
    }
}
