/*
 * Reads and updates the single default record of bank slip percentage settings through one HTTP
 * client shared by all instances. Constructing an instance resets the shared headers to a JSON
 * accept header plus a bearer token when a session user exists, so it has to happen before Get or
 * Update. Get stores a returned record in the local repository. On failure it flags the session
 * sync status, logs the status code and shows an alert. Update sends the id, three percent fields
 * and the days to protest, and returns the server's parsed response.
 */
using _belleno.Common;
using _belleno.Model.Financial;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceBankSlipDefaultInterestFineDiscountApi : ContentPage
    {
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        /// <summary>
        /// Shared by every instance; the constructor rewrites its headers each time, so the latest
        /// instance's token applies to all calls.
        /// </summary>
        static HttpClient _httpClient = new HttpClient();

        public ServiceBankSlipDefaultInterestFineDiscountApi()
        {
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            // Clearing before adding stops a repeated Accept value and a duplicate Authorization
            // header from building up on the shared client.
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (Session.ApplicationUser != null)
            {
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
            }
        }

        public async Task<BankSlipDefaultInterestFineDiscount> Get()
        {
            var rs = new BankSlipDefaultInterestFineDiscount();

            var endPoint = $"{EndPoint.BankSlipDefaultInterestFineDiscount}";

            var httpResponse = await _httpClient.GetAsync(endPoint);
            // Parsed before the status check; on failure resultApi is left unused.
            var resultApi = JsonConvert.DeserializeObject<SyncView<BankSlipDefaultInterestFineDiscount>>(httpResponse.Content.ReadAsStringAsync().Result);

            if (httpResponse.IsSuccessStatusCode)
            {
                rs = resultApi.Data;

                // A successful response with no data returns a fresh default object and writes
                // nothing to the repository.
                if (rs == null)
                    return new BankSlipDefaultInterestFineDiscount();

                var repository = new Repository<BankSlipDefaultInterestFineDiscount>();
                // The one record is upserted with true, so local storage mirrors the latest server
                // values.
                repository.AddOrUpdate(rs, true);
            }
            else
            {
                // After flagging, logging and alerting, the caller receives the default object
                // created at the start.
                Session.StatusSync.ErrorApi = true;
                _repositoryLogApp.Add($"{httpResponse.StatusCode}", EndPoint.BankSlipDefaultInterestFineDiscount);
                await _messages.Show(@"Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, Common.Enums.ETypeAlert.Error, 1);
            }

            return rs;
        }

        public async Task<SyncViewResponse> Update(BankSlipDefaultInterestFineDiscount bankSlipDefaultInterestFineDiscount)
        {
            // Every field is copied from the passed object as it is, so a field left at its
            // default value is sent as that default.
            var param = new { bankSlipDefaultInterestFineDiscountId = bankSlipDefaultInterestFineDiscount.BankSlipDefaultInterestFineDiscountId, 
                              percentDiscount = bankSlipDefaultInterestFineDiscount.PercentDiscount,
                              percentInterest = bankSlipDefaultInterestFineDiscount.PercentInterest,
                              percentMonth = bankSlipDefaultInterestFineDiscount.PercentMonth,
                              daysToProtest = bankSlipDefaultInterestFineDiscount.DaysToProtest
                            };
            var content = new StringContent(param.JsonSerialize(), Encoding.UTF8, "application/json");

            var endPoint = $"{EndPoint.BankSlipDefaultInterestFineDiscount}";

            // PUT to the bare endpoint; the response is parsed and returned whatever the status
            // code, so failures show only in the returned SyncViewResponse.
            var httpResponse = await _httpClient.PutAsync(endPoint, content);
            var resultApiViewResponse = JsonConvert.DeserializeObject<SyncViewResponse>(httpResponse.Content.ReadAsStringAsync().Result);

            return resultApiViewResponse;
        }

    }
}
