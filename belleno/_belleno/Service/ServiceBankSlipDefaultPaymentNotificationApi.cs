/*
 * Reads and updates the single default record that holds the on/off flags and day counts for mail
 * and SMS messages sent before, on and after a due date and after payment. One static HTTP client
 * is shared by all instances. Each constructor rebuilds that client's headers: a JSON accept
 * header, plus a bearer token when a session user exists. Get stores a returned record in the
 * local repository. A failed Get is reported only to the caller, through the Errors list on the
 * returned object, with no logging or alert. Update forwards every flag and day count and returns
 * the server's parsed response.
 */
using _belleno.Common;
using _belleno.Model.Financial;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceBankSlipDefaultPaymentNotificationApi : ContentPage
    {
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        /// <summary>
        /// Static, so the headers set by whichever instance was constructed last are used by every
        /// instance's calls.
        /// </summary>
        static HttpClient _httpClient = new HttpClient();
        
        public ServiceBankSlipDefaultPaymentNotificationApi()
        {
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            // Without the clear, each new instance would add another Accept value and a second
            // Authorization header to the shared client.
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (Session.ApplicationUser != null)
            {
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
            }
        }

        public async Task<BankSlipDefaultPaymentNotification> Get()
        {
            var rs = new BankSlipDefaultPaymentNotification();

            var endPoint = $"{EndPoint.BankSlipDefaultPaymentNotification}";

            var httpResponse = await _httpClient.GetAsync(endPoint);
            // Parsed before the status check, so on failure the same object supplies the Errors
            // copied into the result.
            var resultApi = JsonConvert.DeserializeObject<SyncView<BankSlipDefaultPaymentNotification>>(httpResponse.Content.ReadAsStringAsync().Result);

            if (httpResponse.IsSuccessStatusCode)
            {
                rs = resultApi.Data;

                // A successful response with no data returns a fresh default object and leaves the
                // repository untouched.
                if (rs == null)
                    return new BankSlipDefaultPaymentNotification();

                var repository = new Repository<BankSlipDefaultPaymentNotification>();
                // The returned record is upserted with true, replacing any stored copy with the
                // server values.
                repository.AddOrUpdate(rs, true);
            }
            else
            {
                //return error
                rs.Errors = resultApi.Errors.ToList();
            }

            // On failure rs is the default object made at the start, carrying only the response's
            // errors, so callers must inspect Errors to tell a failure from an empty record.
            return rs;
        }

        public async Task<SyncViewResponse> Update(BankSlipDefaultPaymentNotification BankSlipDefaultPaymentNotification)
        {
            // Each day count travels beside its flag and is sent as is, with no check that it is
            // set when the flag is on; for example, a before-due-date mail flag of true with 3
            // days sends sendMailBeforeDueDate true and sendMailBeforeDueDateDays 3.
            var param = new
            {
                bankSlipDefaultPaymentNotificationId = BankSlipDefaultPaymentNotification.BankSlipDefaultPaymentNotificationId,
                sendMailPaymentThanks = BankSlipDefaultPaymentNotification.SendMailPaymentThanks,
                sendMailBeforeDueDate = BankSlipDefaultPaymentNotification.SendMailBeforeDueDate,
                sendMailBeforeDueDateDays = BankSlipDefaultPaymentNotification.SendMailBeforeDueDateDays,

                sendMailFirstAfterDueDate = BankSlipDefaultPaymentNotification.SendMailFirstAfterDueDate,
                sendMailFirstAfterDueDateDays = BankSlipDefaultPaymentNotification.SendMailFirstAfterDueDateDays,

                sendMailSecondAfterDueDate = BankSlipDefaultPaymentNotification.SendMailSecondAfterDueDate,
                sendMailSecondAfterDueDateDays = BankSlipDefaultPaymentNotification.SendMailSecondAfterDueDateDays,

                sendSMSBeforeDueDate = BankSlipDefaultPaymentNotification.SendSMSBeforeDueDate,
                sendSMSBeforeDueDateDays = BankSlipDefaultPaymentNotification.SendSMSBeforeDueDateDays,

                sendSMSFirstAfterDueDate = BankSlipDefaultPaymentNotification.SendSMSFirstAfterDueDate,
                sendSMSFirstAfterDueDateDays = BankSlipDefaultPaymentNotification.SendSMSFirstAfterDueDateDays,

                sendSMSSecondAfterDueDate = BankSlipDefaultPaymentNotification.SendSMSSecondAfterDueDate,
                sendSMSSecondAfterDueDateDays = BankSlipDefaultPaymentNotification.SendSMSSecondAfterDueDateDays,

                sendMailTodayDueDate = BankSlipDefaultPaymentNotification.SendMailTodayDueDate,
                sendSMSTodayDueDate = BankSlipDefaultPaymentNotification.SendSMSTodayDueDate,
                sendSMSPaymentThanks = BankSlipDefaultPaymentNotification.SendSMSPaymentThanks

            };//var param

            // The body is the serialized anonymous object, sent as UTF-8 JSON.
            var content = new StringContent(param.JsonSerialize(), Encoding.UTF8, "application/json");
            var endPoint = $"{EndPoint.BankSlipDefaultPaymentNotification}";

            // PUT to the bare endpoint with the id in the body; the status code is not checked, so
            // errors reach the caller only inside the returned SyncViewResponse.
            var httpResponse = await _httpClient.PutAsync(endPoint, content);
            var resultApiViewResponse = JsonConvert.DeserializeObject<SyncViewResponse>(httpResponse.Content.ReadAsStringAsync().Result);

            return resultApiViewResponse;
        }

    }
}
