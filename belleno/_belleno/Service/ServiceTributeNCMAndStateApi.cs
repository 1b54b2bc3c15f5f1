/*
 * Holds the shared state of ServiceTributeNCMAndStateApi: one static HTTP client, a message
 * helper, a log repository and the ExceptionLog helper used by the sync methods.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Repository;
using System;
using System.Net.Http;

namespace _belleno.Service
{
    public partial class ServiceTributeNCMAndStateApi : Xamarin.Forms.ContentPage
    {
        protected Common.Messages _messages = new Common.Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        private static HttpClient _httpClient = new HttpClient();

        public ServiceTributeNCMAndStateApi()
        {
            // The client is static, so each construction clears and rebuilds its default headers.
            // Clearing first stops repeated constructions from stacking Authorization values.
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue
                ("application/json"));

            // Without a session user no Authorization header is sent.
            if (Session.ApplicationUser != null)
            {
                _httpClient.DefaultRequestHeaders.Add("Authorization",
                    "Bearer " + Session.ApplicationUser.AccessToken);
            }
        }

        /// <summary>
        /// Sets the API error flag and logs the exception message with the URI before its first
        /// await, so callers that do not await it still get both. The alert shows only when
        /// showMessageError is true.
        /// </summary>
        private async void ExceptionLog(Exception ex, bool showMessageError, string uriActionString)
        {
            Session.StatusSync.ErrorApi = true;
            _repositoryLogApp.Add(ex.Message ?? "", uriActionString);

            if (showMessageError)
            {
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)",
                       true, ETypeAlert.Error, 1, true, false);
            }
        }
    }
}
