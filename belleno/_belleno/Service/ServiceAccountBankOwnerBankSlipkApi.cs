/*
 * Reads and writes the owner's bank slip account records through the AccountBankOwnerBankSlip
 * endpoint, using a static HttpClient whose headers each constructor resets. Get returns the
 * server's list without storing it locally, and reports a failure through the session error flag,
 * the app log and an alert. PostPutAccountBankOwnerBankSlip sends a chosen set of the record's
 * fields and picks POST or PUT from the New flag. It returns the same object it was given, with
 * its Errors list describing the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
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
    public class ServiceAccountBankOwnerBankSlipkApi : ContentPage
    {
        private static HttpClient _httpClient = new HttpClient();
        protected Common.Messages _messages = new Common.Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        public ServiceAccountBankOwnerBankSlipkApi()
        {
            // The client outlives each instance, so the headers are cleared before being added
            // again; without the clears, each new instance would stack repeated header values.
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (Session.ApplicationUser != null)
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
        }

        public async Task<List<AccountBankOwnerBankSlip>> Get()
        {
            var rs = new List<AccountBankOwnerBankSlip>();
            string uriActionString = EndPoint.AccountBankOwnerBankSlip ?? "";
            var response = await _httpClient.GetAsync(uriActionString);
            // The body is parsed before the status is checked. On a failure status the parsed
            // result is not used and an empty list is returned.
            var dataResult = JsonConvert.DeserializeObject<SyncView<List<AccountBankOwnerBankSlip>>>(response.Content.ReadAsStringAsync().Result);
            if (response.IsSuccessStatusCode)
                rs = dataResult.Data;
            else
            {
                Session.StatusSync.ErrorApi = true;
                _repositoryLogApp.Add($"{response.StatusCode}", EndPoint.AccountBankOwnerBankSlip);
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)");
            }
            return rs;
        }

        public async Task<AccountBankOwnerBankSlip> PostPutAccountBankOwnerBankSlip(AccountBankOwnerBankSlip obj)
        {
            try
            {
                // Errors from an earlier attempt are cleared, so an empty list on return means the
                // server reported success.
                obj.Errors.Clear();

                string uriActionString = EndPoint.AccountBankOwnerBankSlip ?? "";
                var objJson = new
                {
                    AccountBankOwnerBankSlipId = obj.AccountBankOwnerBankSlipId,
                    Name = obj.Name,
                    Document = obj.Document,
                    NumberAgency = obj.NumberAgency,
                    DvAgency = obj.DvAgency,
                    Account = obj.Account,
                    DvAccount = obj.DvAccount,
                    BankId = obj.BankId,
                    KeyPix = obj.KeyPix,
                    IsDefault = obj.IsDefault,
                    TypeKeyPIX = obj.TypeKeyPIX,
                    Active = obj.Active
                };

                string uriJson = objJson.JsonSerialize();
                StringContent content = new StringContent(uriJson, Encoding.UTF8, "application/json");
                HttpResponseMessage response;
                // New records are sent by POST and existing ones by PUT to the same URL; the
                // record id travels in the body, not the path.
                if (obj.New)
                    response = await _httpClient.PostAsync(uriActionString, content);
                else
                    response = await _httpClient.PutAsync(uriActionString, content);

                var rs = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());
                // Success is read from the Success flag in the response body, not from the HTTP
                // status. On failure the server's messages are logged against the URL and copied
                // onto the object.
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
                // Any exception, such as a network failure or a body that cannot be parsed, sets
                // the sync error flag and replaces Errors with two fixed messages instead of
                // propagating.
                Session.StatusSync.ErrorApi = true;
                var errors = new List<string>() { "Não foi possível cadastrar / atualizar", "Verifique sua conexão com a internet e tente novamente" };
                obj.Errors = errors;
                return obj;
            }
        }

    }
}
