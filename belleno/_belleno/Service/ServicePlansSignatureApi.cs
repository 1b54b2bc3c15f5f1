/*
 * Wraps the server's plan-signature and coupon endpoints: it lists plans, subscribes to a plan,
 * requests cancellation, changes the payment method and validates a discount code. Each instance
 * resets the headers of one static HttpClient shared by every instance, so the bearer token in use
 * is the one from the most recently constructed instance. Each method sends JSON, reads the body
 * into a SyncView and then returns either the server's data or a view carrying error strings, so
 * callers never see an exception. A successful subscription, payment change or cancellation also
 * updates the local Session state and stores it through a repository.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Administration.Resume;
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
    public class ServicePlansSignatureApi : ContentPage
    {
        /// <summary>
        /// Not used by any method here; failures are reported through returned error lists rather
        /// than messages or log entries.
        /// </summary>
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        /// <summary>
        /// Static, so the header edits made by the constructor apply to every instance in the
        /// process.
        /// </summary>
        private static HttpClient _httpClient = new HttpClient();

        public ServicePlansSignatureApi()
        {
            // Clearing before adding keeps headers from piling up, because the constructor runs
            // again on the same shared client each time an instance is created.
            _httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // With no logged-in user the client keeps no Authorization header, and calls go out
            // without one.
            if (Session.ApplicationUser != null)
            {
                _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
            }
        }

        /// <summary>
        /// Returns the plan list. With resume = true it calls the "/resume" sub-route instead of
        /// the base plans route.
        /// </summary>
        public async Task<SyncView<IEnumerable<PlansSignatureView>>> GetAll(bool resume = false)
        {
            string uriActionString = resume == false ? $"{EndPoint.PlansSignature}" : $"{EndPoint.PlansSignature}/resume";

            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                // The body is parsed before the status is checked, because the error branch also
                // reads the server's Errors list from it.
                var rs = JsonConvert.DeserializeObject<SyncView<IEnumerable<PlansSignatureView>>>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                {
                    return rs;
                }
                else
                {
                    // On a non-success status, only the server's errors are returned and any Data
                    // in the body is dropped.
                    return new SyncView<IEnumerable<PlansSignatureView>>()
                    {
                        Errors = rs.Errors
                    };
                }
            }
            catch (Exception ex)
            {
                // Network, parsing or any other exception becomes a single generic error message.
                return new SyncView<IEnumerable<PlansSignatureView>>()
                {
                    Errors = new List<string>() { "Ocorreu um erro ao lista os planos. Tente novamente" }
                };
            }
        }

        /// <summary>
        /// Subscribes the company to the chosen plan. On success it returns the server's view;
        /// otherwise it returns the same obj with Errors replaced. obj.Errors must be non-null,
        /// because Clear runs first.
        /// </summary>
        public async Task<PlansSignatureView> Post(PlansSignatureView obj)
        {
            try
            {
                obj.Errors.Clear();

                string uriActionString = EndPoint.PlansSignature ?? "";

                // Only the listed fields are sent, and card data is nested under CreditCardView.
                // SubPlansSignatureId is sent only when LooseFiscalInvoice is true, and that case
                // reads SubPlansSignatureChoice, so a choice must be set then.
                var data = new
                {
                    obj.LooseBankSlip,
                    obj.LooseFiscalInvoice,
                    obj.PlansSignatureId,
                    SubPlansSignatureId = obj.LooseFiscalInvoice ? (Guid?)obj.SubPlansSignatureChoice.SubPlansSignatureId : null,
                    obj.CompanyTypePayment,
                    obj.Document,
                    obj.CellPhone,
                    obj.Email,
                    obj.CouponDiscountId,
                    CreditCardView = obj.CreditCard != null ? new
                    {
                        obj.CreditCard.CreditCardCvv,
                        obj.CreditCard.CreditCardHolderName,
                        obj.CreditCard.CreditCardMonthExpiration,
                        obj.CreditCard.CreditCardYearExpiration,
                        obj.CreditCard.CreditCardNumber,
                        obj.CreditCard.Brand
                    }
                    : null
                };

                var request = data.JsonSerialize();

                StringContent content = new StringContent(request, Encoding.UTF8, "application/json");

                var response = await _httpClient.PostAsync(uriActionString, content);

                SyncView<PlansSignatureView> rs = JsonConvert.DeserializeObject<SyncView<PlansSignatureView>>(response.Content.ReadAsStringAsync().Result.ToString());

                // Success is taken from the Success flag in the body, not from the HTTP status.
                if (rs.Success)
                {
                    // The chosen plan's name, description, value and payment flags are copied into
                    // Session.Company and saved with isSyncProcess: true, so the local company
                    // matches the new plan.
                    RepositoryCompany repositoryCompany = new RepositoryCompany();
                    Session.Company.CompanyTypePayment = obj.CompanyTypePayment;
                    Session.Company.PlanName = obj.NameDetail;
                    Session.Company.PlaneDescription = obj.Description;
                    Session.Company.LooseBankSlip = obj.LooseBankSlip;
                    Session.Company.LooseFiscalInvoice = obj.LooseFiscalInvoice;
                    Session.Company.ValuePlanDetail = obj.ValuePlanDetail;
                    repositoryCompany.AddOrUpdate(Session.Company, isSyncProcess: true);

                    return rs.Data;
                }
                else
                {
                    obj.Errors = rs.Errors.ToList();
                    return obj;
                }
            }
            catch (Exception ex)
            {
                // Flags the API failure in the shared sync status before returning obj with two
                // user-facing messages.
                Session.StatusSync.ErrorApi = true;
                List<string> listError = new List<string>()
                    {
                        "Não foi possível escolher o plano ",
                        "Verifique sua conexão com a internet e tente novamente"
                    };
                obj.Errors = listError;
                return obj;
            }
        }

        /// <summary>
        /// Cancellation is requested with a plain GET on the "/cancel" sub-route.
        /// </summary>
        public async Task<SyncView<PlansSignatureView>> SolicitedCancelPlan()
        {
            string uriActionString = $"{EndPoint.PlansSignature}/cancel";
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                var rs = JsonConvert.DeserializeObject<SyncView<PlansSignatureView>>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                {
                    // After a successful cancellation, UpdateGeneric is called with
                    // "ApplicationUser", "IsActive" and "0" to mark the local user inactive.
                    RepositoryApplicationUser repositoryApplicationUser = new RepositoryApplicationUser();
                    repositoryApplicationUser.UpdateGeneric("ApplicationUser", "IsActive", "0");

                    return rs;
                }
                else
                {
                    return new SyncView<PlansSignatureView>()
                    {
                        Errors = rs.Errors
                    };
                }
            }
            catch (Exception ex)
            {
                return new SyncView<PlansSignatureView>()
                {
                    Errors = new List<string>() { "Ocorreu um erro ao cancelar o plano. Tente novamente" }
                };
            }
        }

        /// <summary>
        /// Changes only the payment method of the current plan with a PUT. Its success and error
        /// paths follow the same pattern as Post.
        /// </summary>
        public async Task<PlansSignatureView> ChangePlanTypePayment(PlansSignatureView obj)
        {
            try
            {
                obj.Errors.Clear();

                string uriActionString = $"{EndPoint.PlansSignature}/change-plan-type-payment";

                var data = new
                {
                    obj.LooseBankSlip,
                    obj.LooseFiscalInvoice,
                    PlansSignatureId = Session.Company.PlansSignatureId,
                    obj.CompanyTypePayment,
                    obj.Document,
                    CreditCardView = obj.CreditCard != null ? new
                    {
                        obj.CreditCard.CreditCardCvv,
                        obj.CreditCard.CreditCardHolderName,
                        obj.CreditCard.CreditCardMonthExpiration,
                        obj.CreditCard.CreditCardYearExpiration,
                        obj.CreditCard.CreditCardNumber,
                        obj.CreditCard.Brand
                    }
                    : null
                };


                var request = data.JsonSerialize();

                StringContent content = new StringContent(request, Encoding.UTF8, "application/json");

                var response = await _httpClient.PutAsync(uriActionString, content);

                SyncView<PlansSignatureView> rs = JsonConvert.DeserializeObject<SyncView<PlansSignatureView>>(response.Content.ReadAsStringAsync().Result.ToString());

                if (rs.Success)
                {
                    RepositoryCompany repositoryCompany = new RepositoryCompany();
                    // Only CompanyTypePayment is copied into the session company before it is
                    // saved; the other plan fields stay as they were.
                    Session.Company.CompanyTypePayment = obj.CompanyTypePayment;
                    repositoryCompany.AddOrUpdate(Session.Company, isSyncProcess: true);

                    return rs.Data;
                }
                else
                {
                    obj.Errors = rs.Errors.ToList();
                    return obj;
                }
            }
            catch (Exception ex)
            {
                Session.StatusSync.ErrorApi = true;
                List<string> listError = new List<string>()
                    {
                        "Não foi possível alterar a forma de pagamento ",
                        "Verifique sua conexão com a internet e tente novamente"
                    };
                obj.Errors = listError;
                return obj;
            }
        }

        /// <summary>
        /// Checks a discount code against a plan. The code and the Guid are placed into the query
        /// string as given, for example "?code=ABC10&amp;plansSignatureId=" followed by the Guid in
        /// its hyphenated form.
        /// </summary>
        public async Task<SyncView<CouponDiscountView>> ValidCounpon(string code, Guid plansSignatureId)
        {
            string uriActionString = $"{EndPoint.CouponDiscount}/valid-coupon?code={code}&plansSignatureId={plansSignatureId}";
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                var rs = JsonConvert.DeserializeObject<SyncView<CouponDiscountView>>(response.Content.ReadAsStringAsync().Result);

                // As in GetAll, a non-success status keeps only the server's Errors list.
                if (response.IsSuccessStatusCode)
                {
                    return rs;
                }
                else
                {
                    return new SyncView<CouponDiscountView>()
                    {
                        Errors = rs.Errors
                    };
                }
            }
            catch (Exception ex)
            {
                return new SyncView<CouponDiscountView>()
                {
                    Errors = new List<string>() { "Ocorreu um erro ao tentar validar o cupom. Tente novamente" }
                };
            }
        }
    }
}
