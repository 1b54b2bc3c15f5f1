/*
 * Sets the static HTTP client used by every ServiceTypeSaleApi instance. The client stays null
 * until the first instance is built, and each later construction replaces it. A passed client is
 * used as given; a null argument builds one with the JSON Accept type and the bearer token from
 * Session.ApplicationUser, which must then be set.
 */
using static _belleno.Common.Enums;
using _belleno.Repository;
using System.Net.Http;

namespace _belleno.Service
{
    public partial class ServiceTypeSaleApi : Xamarin.Forms.ContentPage
    {
        private static HttpClient _httpClient;

        protected Common.Messages _messages = new Common.Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        public ServiceTypeSaleApi(HttpClient httpClient = null)
        {
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue
                    ("application/json"));
                httpClient.DefaultRequestHeaders.Add("Authorization",
                    "Bearer " + Common.Session.ApplicationUser.AccessToken);
            }

            _httpClient = httpClient;
        }
    }
}
