/*
 * Sets up the HTTP client shared by every part of ServiceScheduledApi, which derives from a
 * Xamarin.Forms ContentPage. A caller may pass a ready client, which is used as given. Otherwise a
 * client is built that asks for JSON and carries the bearer token from Session.ApplicationUser, so
 * that session user must be set first.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using System.Net.Http;

namespace _belleno.Service
{
    public partial class ServiceScheduledApi : Xamarin.Forms.ContentPage
    {
        protected Common.Messages _messages = new Common.Messages();
        protected Repository.RepositoryLogApp _repositoryLogApp = new Repository.RepositoryLogApp();

        public ServiceScheduledApi(HttpClient httpClient = null)
        {
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue
                    ("application/json"));
                httpClient.DefaultRequestHeaders.Add("Authorization",
                    "Bearer " + Session.ApplicationUser.AccessToken);
            }
            _httpClient = httpClient;
        }
    }
}
