/*
 * Loads and saves the company's accountant record through the AccountantOnline endpoint, and looks
 * up postal codes for its address fields. Get reads the '/detail' path. PutAccountant sends a
 * payload whose document, postal code and phone values are passed through FormatOnlyNumbers. Both
 * methods catch exceptions and return the object with Errors filled, so callers check Errors
 * rather than catching. The HttpClient can be injected, and FindPostalCode reuses the same
 * configured client.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Fiscal;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceAccountantApi : ContentPage
    {
        /// <summary>
        /// This static field is assigned in the constructor, so every instance uses the client set
        /// by the latest construction.
        /// </summary>
        private static HttpClient _httpClient;
        private ServicePostalCodeApi _servicePostalCodeApi;
        protected Common.Messages _messages = new Common.Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        public ServiceAccountantApi(HttpClient httpClient = null)
        {
            // A client is built only when none is passed in. Building it reads
            // Session.ApplicationUser.AccessToken, so a user must be logged in before construction
            // unless a client is supplied.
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

        public async Task<Accountant> Get()
        {
            Accountant obj = new Accountant();
            // The detail path is the base endpoint plus '/detail'. On a failure status the
            // server's errors are copied onto the new empty Accountant instead of returning data.
            string uriActionString = EndPoint.AccountantOnline + "/detail";
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                var rs = JsonConvert.DeserializeObject<SyncView<Accountant>>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                    obj = rs.Data;
                else
                    obj.Errors = rs.Errors.ToList();
            }
            catch (Exception)
            {
                // AddRange keeps any Errors the new object already had and appends the two
                // connection messages.
                obj.Errors.AddRange(new List<string>() { "Não foi possível atualizar / cadastrar", "Verifique sua conexão com a internet e tente novamente" });
            }

            return obj;
        }


        public async Task<Accountant> PutAccountant(Accountant obj)
        {
            try
            {
                string uriActionString = EndPoint.AccountantOnline;
                // Only these fields are sent. Document, PostalCode, PhoneNumber and CellPhone go
                // through FormatOnlyNumbers before serialisation, and the other values are sent as
                // they are.
                var objJson = new
                {
                    AccountantId = obj.AccountantId,
                    CompanyId = obj.CompanyId,
                    CreatedAt = obj.CreatedAt,

                    Name = obj.Name,
                    CRC = obj.CRC,
                    Email = obj.Email,
                    Document = obj.Document.FormatOnlyNumbers(),

                    Street = obj.Street,
                    Number = obj.Number,
                    Neighborhood = obj.Neighborhood,
                    CityName = obj.CityName,
                    CityCode = obj.CityCode,
                    State = obj.State,
                    StateCode = obj.StateCode,
                    StateInitials = obj.StateInitials,
                    PostalCode = obj.PostalCode.FormatOnlyNumbers(),
                    Complement = obj.Complement,

                    PhoneNumber = obj.PhoneNumber.FormatOnlyNumbers(),
                    CellPhone = obj.CellPhone.FormatOnlyNumbers(),
                    Site = obj.Site,

                    ObservationReceipt = obj.ObservationReceipt,
                    ShowObservationTribute = obj.ShowObservationTribute,
                };

                string uriJson = objJson.JsonSerialize();
                StringContent content = new StringContent(uriJson, Encoding.UTF8, "application/json");
                HttpResponseMessage response;
                // New decides the verb: POST to create, PUT to update, both on the same URL.
                if (obj.New)
                    response = await _httpClient.PostAsync(uriActionString, content);
                else
                    response = await _httpClient.PutAsync(uriActionString, content);

                var rs = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());
                // The outcome comes from the body's Success flag. On failure the errors are logged
                // against the URL and returned on the object.
                if (rs.Success)
                    return obj;
                else
                {
                    _repositoryLogApp.Add(rs.Errors, uriActionString);
                    obj.Errors = rs.Errors.ToList();
                    return obj;
                }
            }
            catch (Exception)
            {
                var errors = new List<string>() { "Não foi possível atualizar / cadastrar", "Verifique sua conexão com a internet e tente novamente" };
                obj.Errors = errors;
                return obj;
            }
        }


        public async Task<Model.Global.PostalCodeView> FindPostalCode(string postalCode)
        {
            // A new ServicePostalCodeApi is created for each lookup and given this class's client,
            // so the lookup sends the same Accept and bearer headers.
            _servicePostalCodeApi = new ServicePostalCodeApi(_httpClient);
            var rs = await _servicePostalCodeApi.FindPostalCode(postalCode);
            return rs;
        }

        async void ExceptionLog(Exception ex, bool showMessageError, string uriActionString)
        {
            Session.StatusSync.ErrorApi = true;
            _repositoryLogApp.Add(ex.Message ?? "", uriActionString);

            if (showMessageError)
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)");
        }
    }
}
