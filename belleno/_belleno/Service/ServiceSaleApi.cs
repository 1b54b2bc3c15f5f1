/*
 * Sends the sale held in the session to the server as a single JSON request. The constructor
 * prepares the HttpClient that all instances share. PostPutSaleOnline flattens Session.SaleCurrent
 * and its child lists into a payload and chooses POST for a new sale or PUT otherwise. It reports
 * the outcome as a bool and adds any messages to the sale's Errors list.
 */
using _belleno.Common;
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
    public class ServiceSaleApi : ContentPage
    {
        protected Common.Messages _messages = new Common.Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        /// <summary>
        /// Static, so one client and its default headers are shared by every instance of this
        /// class.
        /// </summary>
        private static HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Rebuilds the shared client's default headers each time an instance is built. It always
        /// adds a JSON accept header and adds a bearer token only when a user is signed in, so the
        /// token of the latest instance applies to all instances.
        /// </summary>
        public ServiceSaleApi()
        {
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (Session.ApplicationUser != null)
            {
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
            }
        }

        /// <summary>
        /// <see cref="Post or PUT API"/> endpoint.
        /// </summary>
        public async Task<bool> PostPutSaleOnline()
        {
            try
            {
                string uriActionString = EndPoint.SaleAddOnline;
                // Emptied first, so after the call the list holds only the errors from this
                // attempt.
                Session.SaleCurrent.Errors.Clear();

                // Child rows get fresh Guids on every call, so sending the same sale again
                // produces new child ids. Each child is tied to the parent through SaleId. An
                // empty receivables list is sent as null, not as an empty array.
                var obj = new
                {
                    Session.SaleCurrent.SaleId,
                    Session.SaleCurrent.IsDeleted,
                    Session.SaleCurrent.CompanyId,
                    Session.SaleCurrent.ApplicationUserId,
                    Session.SaleCurrent.CreatedAt,
                    Session.SaleCurrent.InputValue,
                    Session.SaleCurrent.Number,
                    Session.SaleCurrent.ClientId,
                    Session.SaleCurrent.DateDelivery,
                    Session.SaleCurrent.DateFirstDueDate,
                    Session.SaleCurrent.ValueFinalSale,
                    Session.SaleCurrent.ValueFinalSaleWithDiscount,
                    Session.SaleCurrent.PercentDiscount,
                    Session.SaleCurrent.IsPercentDiscount,
                    Session.SaleCurrent.TypeSaleId,
                    Session.SaleCurrent.Observation,
                    Session.SaleCurrent.Origin,
                    Session.SaleCurrent.Longitude,
                    Session.SaleCurrent.Latitude,
                    Session.SaleCurrent.SendBankSlipOnSync,
                    Session.SaleCurrent.SendResumeToClientOnSync,
                    Session.SaleCurrent.Version,
                    Session.SaleCurrent.SaleOnline,
                    Session.SaleCurrent.ValueTaxDelivery,
                    Session.SaleCurrent.DeviceId,
                    SaleItem = (from si in Session.SaleCurrent.SaleItem select new { SaleItemId = Guid.NewGuid(), SaleId = Session.SaleCurrent.SaleId, si.PriceSold, si.PriceSoldWithDiscount, si.PercentDiscount, si.IsPercentDiscount, si.Quantity, si.ProductId, si.Observation }).AsEnumerable(),
                    SalePaymentCondition = (from sp in Session.SaleCurrent.SalePaymentCondition select new { SaleId = Session.SaleCurrent.SaleId, SalePaymentConditionId = Guid.NewGuid(), sp.PaymentConditionId }).AsEnumerable(),
                    SaleFormPayment = (from sf in Session.SaleCurrent.SaleFormPayment select new { SaleId = Session.SaleCurrent.SaleId, SaleFormPaymentId = Guid.NewGuid(), sf.FormPaymentId, sf.KeyPIXId }).AsEnumerable(),
                    AccountsReceivableRelease = !Session.SaleCurrent.AccountsReceivableRelease.Any() ? null : (from ar in Session.SaleCurrent.AccountsReceivableRelease select new { SaleId = Session.SaleCurrent.SaleId, InstallmentsNumber = ar.InstallmentsNumber, DateScheduled = ar.DateScheduled, Value = ar.Value }).AsEnumerable(),
                };

                string jsonSale = obj.JsonSerialize();
                HttpContent body = new StringContent(jsonSale, Encoding.UTF8, "application/json");

                // Both verbs go to the same endpoint, and the sale's New flag alone decides which
                // one is used.
                var responseMessage = Session.SaleCurrent.New ? await _httpClient.PostAsync(uriActionString, body) : await _httpClient.PutAsync(uriActionString, body);
                // The body is parsed whatever the HTTP status, so the Success flag in the body
                // decides the result, not the status code.
                var result = JsonConvert.DeserializeObject<SyncView<Model.Commercial.Sale>>(responseMessage.Content.ReadAsStringAsync().Result.ToString());
                if (result.Success)
                {
                    return true;
                }
                else
                {
                    // When the server reports failure, the session sync status is flagged, the
                    // errors are logged against the endpoint and then copied to the sale for
                    // display.
                    Session.StatusSync.ErrorApi = true;
                    _repositoryLogApp.Add(result.Errors, uriActionString);
                    Session.SaleCurrent.Errors.AddRange(result.Errors);
                }
            }
            catch (Exception ex)
            {
                // Any exception lands here, including a body that does not parse. It adds two
                // fixed connection messages instead of server errors.
                List<string> errors = new List<string>() { "Não foi possível enviar o pedido", "Verifique sua conexão com a internet e tente novamente" };
                Session.SaleCurrent.Errors.AddRange(errors);
            }

            // Reached on both failure paths.
            return false;
        }
    }
}
