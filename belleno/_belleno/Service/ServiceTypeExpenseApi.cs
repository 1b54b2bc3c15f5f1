/*
 * Configures the static HTTP client shared by every ServiceTypeExpenseApi instance. Each
 * construction clears its headers and re-adds the JSON Accept type and the bearer token.
 * Session.ApplicationUser must be set, because the token is read without a null check.
 */
using static _belleno.Common.Enums;
using _belleno.Repository;
using System.Net.Http;

namespace _belleno.Service
{
    public partial class ServiceTypeExpenseApi : Xamarin.Forms.ContentPage
    {
        private static HttpClient _httpClient = new HttpClient();

        protected Common.Messages _messages = new Common.Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        public ServiceTypeExpenseApi()
        {
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue
                ("application/json"));
            _httpClient.DefaultRequestHeaders.Add("Authorization",
                "Bearer " + Common.Session.ApplicationUser.AccessToken);
        }
    }
}
