/*
 * Syncs the company record from the server into local storage and the session, and sends edits
 * with an optional photo back to it. Reads go through a static HttpClient that the constructor
 * either receives or builds with the session token, while the update goes through RestSharp, which
 * carries its own Authorization header and multipart body. After a sync the company photo is
 * downloaded only when its origin changed, and the report menu is reloaded from the new session
 * company. Get returns a bool; PutCompany returns the company it was given with Errors filled on
 * failure.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Administration;
using _belleno.Model.Global;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceCompanyApi : ContentPage
    {
        #region Atributos
        /// <summary>
        /// Static, so the client given to or built by the newest instance is used by every
        /// instance.
        /// </summary>
        private static HttpClient _httpClient;
        private ServicePostalCodeApi _servicePostalCodeApi;
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        #endregion

        #region Construtores
        public ServiceCompanyApi(HttpClient httpClient = null)
        {
            if (httpClient == null)
            {
                httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Reads the session user's token without a null check, so building without a
                // client needs a logged-in user.
                httpClient.DefaultRequestHeaders.Add(name: "Authorization", value: "Bearer " + Session.ApplicationUser.AccessToken);
            }
            _httpClient = httpClient;
        }
        #endregion

        #region Métodos
        public async Task<bool> Get()
        {
            var uriActionString = EndPoint.CompanyOnline + Session.Dashboard.LastSyncSincWeb;
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                if (response.IsSuccessStatusCode)
                {
                    SyncView<Company> result = JsonConvert.DeserializeObject<SyncView<Company>>(response.Content.ReadAsStringAsync().Result);

                    // Unlike the other sync methods, a null payload counts as success here.
                    if (result.Data == null)
                        return true;

                    // Server errors are checked only after Data is known to be non-null.
                    if (result.Errors.Any())
                        return false;

                    var fileService = new ServiceFile();
                    // The current session photo is captured before Session.Company is replaced
                    // below, so an unchanged origin can keep the local photo.
                    var defaultPhoto = Session.Company.Photo;
                    // A changed origin triggers a download into the "Company" folder; if the
                    // download reports an error, Photo keeps the value received from the server.
                    if (result.Data.PhotoOrigin != Session.Company.PhotoOrigin)
                    {
                        // new Uri throws on a null or malformed Photo, which sends the whole sync
                        // to the catch and returns false.
                        var fileView = await fileService.SaveImage(url: new Uri(result.Data.Photo), folder: "Company");
                        if (!fileView.HasError)
                            result.Data.Photo = fileView.FullPath;
                    }
                    else
                        result.Data.Photo = defaultPhoto;


                    var repositoryCompany = new RepositoryCompany();
                    repositoryCompany.AddOrUpdate(entity: result.Data, isSyncProcess: true);

                    // The session is updated only after the repository write, and the report menu
                    // is rebuilt from the new company.
                    Session.Company = result.Data;
                    Dashboard.LoadListMenuReports();
                }
                else
                {
                    _repositoryLogApp.Add(response.Content.ReadAsStringAsync().Result.ToString() ?? "", uriActionString);
                    return false;
                }
            }
            catch (Exception ex)
            {
                ExceptionLog(ex: ex, showMessageError: false, uriActionString: uriActionString);
                return false;
            }
            return true;
        }

        public async Task<Company> PutCompany(Company obj)
        {
            try
            {
                var uriActionString = EndPoint.CompanyOnline;

                // This uses RestSharp rather than the shared HttpClient, so the Authorization
                // header is added to the request itself.
                var put = new RestClient(uriActionString);
                put.Timeout = -1;
                var request = new RestRequest(Method.PUT);
                obj.Errors.Clear();

                // Document, postal code and phone numbers are sent digits only; the JSON travels
                // as the "Company" form field of a multipart body.
                var jClient = new { obj.CompanyId, obj.CreatedAt, obj.StateRegistration, obj.MunicipalRegistration, 
                    obj.Name, obj.NameFantasy, Document = obj.Document.FormatOnlyNumbers(), obj.Street, obj.Number, obj.Neighborhood, obj.CityName, 
                    obj.CityCode, obj.State, obj.StateInitials, obj.StateCode, PostalCode = obj.PostalCode.FormatOnlyNumbers(), obj.Complement, 
                    PhoneNumber = obj.PhoneNumber.FormatOnlyNumbers(), CellPhone = obj.CellPhone.FormatOnlyNumbers(), obj.Site, obj.Email, 
                    obj.Aliquot, obj.TaxRegime, obj.AllowCreditICMS, obj.AliquotCreditICMS, obj.Contact, obj.DeletePhoto, obj.AliquotISS, obj.CulturalIccentive, obj.ISSRequirement, 
                    obj.ISSWithheld, obj.NatureTax, obj.TaxIncentive, obj.TaxSpecialRegime, obj.TypeTribute };

                var jsondata = jClient.JsonSerialize();

                request.AddHeader("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
                request.AlwaysMultipartFormData = true;
                request.AddParameter("Company", jsondata);
                try
                {
                    // The photo file is attached only when HasNewOrEditPhoto is set, and any
                    // exception from AddFile is swallowed so the company data is still sent.
                    if (obj.HasNewOrEditPhoto)
                        request.AddFile("Photo", obj.Photo);
                }
                catch (Exception)
                {
                }

                IRestResponse response = await put.ExecuteAsync(request);

                // The body is parsed before the status is checked, so a body that throws on
                // parsing lands in the catch even when the request succeeded.
                var result = JsonConvert.DeserializeObject<SyncView<Company>>(response.Content);
                // Success comes from the HTTP status here, not from a Success flag in the body.
                if (response.IsSuccessful)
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
                // Any failure raises the sync error flag and replaces Errors with two fixed
                // messages instead of throwing.
                Session.StatusSync.ErrorApi = true;
                List<string> errors = new List<string>() { "Não foi possível cadastrar / atualizar", "Verifique sua conexão com a internet e tente novamente" };
                obj.Errors = errors;
                return obj;
            }
        }

        public async Task<PostalCodeView> FindPostalCode(string postalCode)
        {
            // A fresh postal-code service is built per call on the shared client.
            _servicePostalCodeApi = new ServicePostalCodeApi(_httpClient);
            return await _servicePostalCodeApi.FindPostalCode(postalCode: postalCode);
        }
        
        /// <summary>
        /// async void, so callers do not wait; the flag and log are set first, and the alert is
        /// optional and not requested by the caller here.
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
