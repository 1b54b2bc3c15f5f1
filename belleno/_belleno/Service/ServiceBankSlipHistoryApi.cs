/*
 * Wraps a remote bank-slip HTTP API. Each public method builds a URL from an EndPoint base and a
 * query string, sends a GET or POST through one static HttpClient, and deserializes the JSON body
 * with Newtonsoft.Json into a SyncView-style envelope. It then maps that envelope to its own
 * return shape. Several methods share Session state: the access token for the Authorization
 * header, Session.SaleCurrent as the source of slips to send and the target of print data, and
 * Session.StatusSync.ErrorApi as a global error flag. GetPDFAll reads the sale id from
 * Session.SaleCurrent, which GetToPrint and GetToPrintAllBySaleId replace, so a current sale must
 * already be set when it runs.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model;
using _belleno.Repository;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using _belleno.Model.Commercial;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Financial;
using _belleno.Model.Global.Resume;
using _belleno.Model.Financial.Resume;
using System.Linq;
using _belleno.Model.Global;

namespace _belleno.Service
{
    /// <summary>
    /// Per-instance state is only the message helper and the log repository. The HTTP client is
    /// static, so every instance sends through whichever client the most recent constructor stored.
    /// </summary>
    public class ServiceBankSlipHistoryApi : ContentPage
    {
        /// <summary>
        /// Used to pop error alerts to the user on the failure paths that show a message.
        /// </summary>
        protected _belleno.Common.Messages _messages = new _belleno.Common.Messages();
        /// <summary>
        /// Receives an error text and the endpoint or URL it came from, on the failure paths that
        /// log.
        /// </summary>
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        /// <summary>
        /// Static and reassigned by every constructor call, so building a new instance with
        /// different headers changes the client used by all existing instances too.
        /// </summary>
        static HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// With no client passed in, a fresh one is built with a JSON Accept header and a bearer
        /// token. The token is read from Session.ApplicationUser once, at construction, so a token
        /// changed later is not seen by this client. A caller-supplied client is used as is, with
        /// no header setup.
        /// </summary>
        public ServiceBankSlipHistoryApi(HttpClient httpClient = null)
        {
            if(httpClient == null)
            {
                httpClient = new HttpClient();
                // Both clears leave the new client with an empty default header set before the two
                // headers below are added.
                httpClient.DefaultRequestHeaders.AcceptEncoding.Clear();
                httpClient.DefaultRequestHeaders.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                // Session.ApplicationUser must be non-null here, otherwise reading AccessToken
                // throws a NullReferenceException out of the constructor.
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
            }
            _httpClient = httpClient;
        }
        
        /// <summary>
        /// Fetches one page of bank slips with optional date, status, payment-status and client
        /// filters, plus sort and page size. With all defaults the URL is base +
        /// "/bo?records=15&amp;page=1&amp;order=DueDate&amp;direction=ASC&amp;filter=&amp;dateStart=&amp;dateEnd="
        /// with nothing appended. On any failure path it returns the empty paging object created at
        /// the start.
        /// </summary>
        public async Task<SyncViewPaging<List<BankSlipView>>> GetList(int page = 1, DateTime? dateStart = null, DateTime? dateEnd = null, string filter = "", EBankSlipStatus bankSlipStatus = EBankSlipStatus.All, EBankSlipStatusPayment bankSlipStatusPayment = EBankSlipStatusPayment.All, Guid? clientId = null, string order = "DueDate", string direction = "ASC", int records = 15 )
        {
            var rs = new SyncViewPaging<List<BankSlipView>>();

            try
            {
                // Dates are formatted as year-month-day with no time part. When a date is absent
                // the key is still sent, just with an empty value.
                var _dateStart = dateStart.HasValue ? string.Format("{0:yyyy-MM-dd}", dateStart) : "";
                var _dateEnd = dateEnd.HasValue ? string.Format("{0:yyyy-MM-dd}", dateEnd) : "";
                // The "All" value of either status enum means no filter, so the whole "&key=value"
                // pair is omitted. Any other value is sent as its integer, e.g. a member with
                // value 2 gives "&bankSlipStatus=2".
                var _bankSlipStatus = bankSlipStatus == EBankSlipStatus.All ? "" : string.Format("&bankSlipStatus={0}", (int)bankSlipStatus);
                var _bankSlipStatusPayment = bankSlipStatusPayment == EBankSlipStatusPayment.All ? "" : string.Format("&bankSlipStatusPayment={0}", (int)bankSlipStatusPayment);
                var _clientId = clientId != null ? string.Format("&clientId={0}", clientId.Value) : "";
                        
                // Placeholders 8 to 10 receive either empty strings or complete "&key=value"
                // fragments, which is why they are concatenated with no separator.
                var uriActionString = string.Format("{0}/bo?records={1}&page={2}&order={3}&direction={4}&filter={5}&dateStart={6}&dateEnd={7}{8}{9}{10}",
                    EndPoint.BankSlipOnline, records, page, order, direction, filter, _dateStart, _dateEnd, _bankSlipStatus, _bankSlipStatusPayment, _clientId  );

                var response = await _httpClient.GetAsync(uriActionString);
                // The body is deserialized before the status code is checked, so an error response
                // must also parse as this paged shape or the catch below runs instead.
                var _retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncViewPaging<List<BankSlipView>>>(response.Content.ReadAsStringAsync().Result);

                // Only the HTTP status decides success. On success the server's whole envelope,
                // including its paging data, is returned.
                if (response.IsSuccessStatusCode)
                    rs = _retorno;
                else
                {
                    // On a failed status the global error flag is raised, the numeric status is
                    // logged against the base endpoint, and a generic alert is shown.
                    Session.StatusSync.ErrorApi = true;
                    _repositoryLogApp.Add(string.Format("{0}", response.StatusCode), EndPoint.BankSlipOnline);

                    await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including network and JSON failures, is logged with a fixed text
                // rather than the exception message.
                Session.StatusSync.ErrorApi = true;
                _repositoryLogApp.Add("Erro ao listar os boletos", EndPoint.BankSlipOnline);

                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error);                
            }

            return rs;

        }
        /// <summary>
        /// Loads one slip by id and returns the Data part of the envelope. There is no try/catch,
        /// so network or deserialization exceptions reach the caller. A failed status returns an
        /// empty BankSlipView after raising the flag, logging the full URL and alerting.
        /// </summary>
        public async Task<BankSlipView> GetDetail(Guid bankSlipId)
        {
            var rs = new BankSlipView();

            var uriActionString = string.Format("{0}/bo/detail?bankSlipId={1}",
                EndPoint.BankSlipOnline, bankSlipId);

            var response = await _httpClient.GetAsync(uriActionString);
            var _retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<BankSlipView>>(response.Content.ReadAsStringAsync().Result);

            if (response.IsSuccessStatusCode)
            {
                rs = _retorno.Data;
            }
            else
            {
                Session.StatusSync.ErrorApi = true;
                _repositoryLogApp.Add(string.Format("{0}", response.StatusCode), uriActionString);

                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error);
            }

            return rs;
        }
        /// <summary>
        /// Posts a cancellation with the slip id and reason. Success is judged by the envelope's
        /// Success field, not the HTTP status. On success the returned BankSlip is empty with no
        /// Errors set, so callers tell the outcomes apart by its Errors list. On a refusal that
        /// list holds the server's messages.
        /// </summary>
        public async Task<BankSlip> CanceBankSlip(Guid bankSlipId, string reasonCancellation)
        {
            string uriActionString = EndPoint.BankSlipOnline + "/bo/cancel";
            var _obj = new { bankSlipId = bankSlipId, reasonCancellation = reasonCancellation };
            string json = _obj.JsonSerialize();
            var rs = new BankSlip();

            try
            {
                HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(uriActionString, httpContent);
                // The extra ToString on an already-string result has no effect; the envelope type
                // decides how Errors is read.
                var retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<BankSlip>>(response.Content.ReadAsStringAsync().Result.ToString());

                if (retorno.Success)
                    return rs;
                else
                {
                    rs.Errors = retorno.Errors.ToList();
                    return rs;
                }
            }
            catch (Exception ex)
            {
                // ExceptionLog is async void and not awaited. With false it only raises the flag
                // and logs the exception message against the URL, with no alert.
                ExceptionLog(ex, false, uriActionString);
                // On exception the caller gets a new BankSlip carrying two fixed user-facing
                // messages instead of server errors.
                return new BankSlip() {
                    Errors = new List<string>()
                    {
                        "Erro ao tentar cancelar o boleto",
                        "Tente novamente mais tarde"
                    }
                };
            }
        }

        /// <summary>
        /// Reads the current bank-slip balance summary. Failures never alert: they travel back in
        /// the result's Errors. A failed status copies the server's errors, and an exception
        /// replaces them with two fixed messages.
        /// </summary>
        public async Task<BalanceBankSlipResume> GetBalance()
        {
            var rs = new BalanceBankSlipResume();
            try
            {
                var uriActionString = EndPoint.BalanceBankSlip + "";

                var response = await _httpClient.GetAsync(uriActionString);
                var retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<BalanceBankSlipResume>>(response.Content.ReadAsStringAsync().Result);

                // On success the local instance is replaced by the server's Data, so the caller
                // gets whatever the server sent.
                if (response.IsSuccessStatusCode)
                    rs = retorno.Data;
                else
                    rs.Errors = retorno.Errors.ToList();
            }
            catch (Exception ex)
            {
                rs.Errors = new List<string>()
                    {
                        "Erro ao tentar carregar o saldo",
                        "Tente novamente mais tarde"
                };
            }
            return rs;
        }

        /// <summary>
        /// Lists the owner accounts that balance can be transferred to. On success it returns the
        /// server's envelope itself. On a failed status it returns a new envelope holding only the
        /// server's Errors, and on exception one with two fixed messages.
        /// </summary>
        public async Task<SyncView<List<AccountBankOwnerBankSlip>>> GetAccountsToTransfer()
        {
            var rs = new SyncView<List<AccountBankOwnerBankSlip>>();
            try
            {
                var uriActionString = EndPoint.AccountBankOwnerBankSlip + "/resume";

                var response = await _httpClient.GetAsync(uriActionString);
                var retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<List<AccountBankOwnerBankSlip>>>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode)
                    return retorno;
                else
                    rs.Errors = retorno.Errors;
            }
            catch (Exception ex)
            {
                rs.Errors = new List<string>()
                    {
                        "Erro ao tentar carregar as contas para resgate",
                        "Tente novamente mais tarde"
                };
            }
            return rs;
        }

        /// <summary>
        /// Returns the balance entries to be transferred, or an empty list on any failure. A failed
        /// status shows the server errors joined by commas in an alert, e.g. ["A","B"] becomes
        /// "A,B". An exception shows the generic alert instead.
        /// </summary>
        public async Task<IEnumerable<BalanceBankSlipResume>> GetBalanceTransferDetails()
        {
            var rs = new List<BalanceBankSlipResume>();

            try
            {
                var uriActionString = EndPoint.BalanceBankSlipDetailsToTransfer + "";

                var response = await _httpClient.GetAsync(uriActionString);

                var retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<IEnumerable<BalanceBankSlipResume>>>(response.Content.ReadAsStringAsync().Result);
                // ToList copies the server's enumerable into the list type declared for rs; Data
                // must be non-null here or the catch runs.
                if (response.IsSuccessStatusCode)
                    rs = retorno.Data.ToList();
                else
                    await _messages.Show(string.Join(",", retorno.Errors.ToArray()), true, ETypeAlert.Error, 1, false);

            }
            catch (Exception ex)
            {
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1, false);
            }
            return rs;
        }

        /// <summary>
        /// Same flow as GetBalanceTransferDetails, but filtered to one transfer by its id in the
        /// query string.
        /// </summary>
        public async Task<IEnumerable<BalanceBankSlipResume>> GetBalanceDetail(Guid bankSlipTransferToOwnerId)
        {
            var rs = new List<BalanceBankSlipResume>();

            try
            {
                var uriActionString = string.Format("{0}?BankSlipTransferToOwnerId={1}", EndPoint.BalanceBankSlipDetailsToTransferById, bankSlipTransferToOwnerId);

                var response = await _httpClient.GetAsync(uriActionString);

                var retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<IEnumerable<BalanceBankSlipResume>>>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                    rs = retorno.Data.ToList();
                else
                    await _messages.Show(string.Join(",", retorno.Errors.ToArray()), true, ETypeAlert.Error, 1, false);

            }
            catch (Exception ex)
            {
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1, false);
            }
            return rs;
        }

        /// <summary>
        /// Asks the server for a slip's file location, then saves the file locally through
        /// ServiceFile. A failed status returns a FileView with HasError set and nothing logged or
        /// shown. Exceptions are not caught here.
        /// </summary>
        public async Task<FileView> GetPDF(Guid bankSlipId)
        {
            var _serviceFile = new ServiceFile();

            var uriActionString = string.Format("{0}/bo/get-pdf?bankSlipId={1}",
                EndPoint.BankSlipOnline, bankSlipId);

            var response = await _httpClient.GetAsync(uriActionString);
            var _retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<BankSlipView>>(response.Content.ReadAsStringAsync().Result);

            if (response.IsSuccessStatusCode)
            {
                // The returned Url has all spaces removed and backslashes turned into forward
                // slashes before parsing, e.g. "a\b c.pdf" becomes "a/bc.pdf". Uri(string) throws
                // unless the result is absolute.
                var resource = new Uri(_retorno.Data.Url.Replace(" ", "").Replace('\\', '/'));

                // The FileView from SaveDocument is passed through unchanged, including any error
                // state it reports.
                var rs = await _serviceFile.SaveDocument(resource, ETypeFile.PDF);

                return rs;
            }

            return new FileView() { HasError = true };
        }

        /// <summary>
        /// Same flow as GetPDF, but it requests one combined file for every slip of
        /// Session.SaleCurrent and reads UrlAll instead of Url. SaleCurrent must be set, or reading
        /// SaleId throws.
        /// </summary>
        public async Task<FileView> GetPDFAll()
        {
            var _bankSlip = new BankSlipView();
            var _serviceFile = new ServiceFile();

            var uriActionString = string.Format("{0}/bo/get-all-pdf?saleId={1}",
                EndPoint.BankSlipOnline, Session.SaleCurrent.SaleId);
            
            var response = await _httpClient.GetAsync(uriActionString);
            var _retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<BankSlipView>>(response.Content.ReadAsStringAsync().Result);
            
            if (response.IsSuccessStatusCode)
            {
                var resource = new Uri(_retorno.Data.UrlAll.Replace(" ", "").Replace('\\', '/'));

                var rs = await _serviceFile.SaveDocument(resource, ETypeFile.PDF);

                return rs;
            }

            return new FileView() { HasError = true };
        }
        
        /// <summary>
        /// Same combined-PDF flow as GetPDFAll, keyed by a loose id passed in rather than the
        /// current sale.
        /// </summary>
        public async Task<FileView> GetPDFAllByLooseId(Guid looseId)
        {
            var _bankSlip = new BankSlipView();
            var _serviceFile = new ServiceFile();

            var uriActionString = string.Format("{0}/bo/get-all-pdf-by-loose-id?looseId={1}",
                EndPoint.BankSlipOnline, looseId);

            var response = await _httpClient.GetAsync(uriActionString);
            var _retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<BankSlipView>>(response.Content.ReadAsStringAsync().Result);
            
            if (response.IsSuccessStatusCode)
            {
                var resource = new Uri(_retorno.Data.UrlAll.Replace(" ", "").Replace('\\', '/'));

                var rs = await _serviceFile.SaveDocument(resource, ETypeFile.PDF);

                return rs;
            }

            return new FileView() { HasError = true };
        }

        /// <summary>
        /// Loads a slip's print data as a Sale and, on success, makes it Session.SaleCurrent,
        /// replacing any sale held there. On failure the current sale is left untouched and the
        /// server errors are alerted comma-joined.
        /// </summary>
        public async Task<bool> GetToPrint(Guid bankSlipId)
        {
            var uriActionString = string.Format("{0}/bo/detail/print?bankSlipId={1}",
                EndPoint.BankSlipOnline, bankSlipId);

            var response = await _httpClient.GetAsync(uriActionString);
            var _retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<Sale>>(response.Content.ReadAsStringAsync().Result);

            if (response.IsSuccessStatusCode)
            {
                Session.SaleCurrent = _retorno.Data;

                return true;
            }

            await _messages.Show(string.Join(",", _retorno.Errors.ToArray()), true, ETypeAlert.Error);
            return false;
        }

        /// <summary>
        /// Like GetToPrint but for all slips of a sale. It shows no alert: null means success, with
        /// Session.SaleCurrent replaced, and a non-null string is the comma-joined server errors
        /// for the caller to display.
        /// </summary>
        public async Task<string> GetToPrintAllBySaleId(Guid saleId)
        {
            var uriActionString = string.Format("{0}/bo/detail/print-all-by-sale-id?saleId={1}",
                EndPoint.BankSlipOnline, saleId);

            var response = await _httpClient.GetAsync(uriActionString);
            var _retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<Sale>>(response.Content.ReadAsStringAsync().Result);

            if (response.IsSuccessStatusCode)
            {
                Session.SaleCurrent = _retorno.Data;
                return null;
            }

            return string.Join(",", _retorno.Errors.ToArray());
        }
        
        /// <summary>
        /// Same contract as GetToPrintAllBySaleId, keyed by a loose id instead of a sale id.
        /// </summary>
        public async Task<string> GetToPrintAllByLooseId(Guid looseId)
        {
            var uriActionString = string.Format("{0}/bo/detail/print-all-by-loose-id?looseId={1}",
                EndPoint.BankSlipOnline, looseId);

            var response = await _httpClient.GetAsync(uriActionString);
            var _retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<Sale>>(response.Content.ReadAsStringAsync().Result);

            if (response.IsSuccessStatusCode)
            {
                Session.SaleCurrent = _retorno.Data;
                return null;
            }

            return string.Join(",", _retorno.Errors.ToArray());
        }

        /// <summary>
        /// Marks a slip as paid manually through a GET request. On a failed status the result
        /// always has Success false, whatever the body said, with the body's Errors carried over.
        /// </summary>
        public async Task<SyncViewResponse> UpdateManualPaid(Guid bankSlipId)
        {
            var uriActionString = string.Format("{0}/bo/manual-paid?bankSlipId={1}",
                EndPoint.BankSlipOnline, bankSlipId);

            var response = await _httpClient.GetAsync(uriActionString);
            var _retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);

            if (response.IsSuccessStatusCode) 
                return _retorno;

            return new SyncViewResponse() { Errors = _retorno.Errors, Success = false };
        }

        /// <summary>
        /// Sends a balance request for one owner bank account and reports the outcome as a bool.
        /// Server errors are shown comma-joined in an alert. The catch shows rs.Errors from the
        /// parsed response when the failure came after parsing, otherwise from the empty instance
        /// created above.
        /// </summary>
        public async Task<bool> ConfirmRequest(Guid accountBankOwnerBankSlipId)
        {
            var rs = new SyncViewResponse();
            try
            {
                var uriActionString = string.Format("{0}?accountBankOwnerBankSlipId={1}", 
                    EndPoint.BalanceBankSlipRequest, accountBankOwnerBankSlipId);

                var response = await _httpClient.GetAsync(uriActionString);
                rs = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode)
                    return true;

                await _messages.Show(string.Join(",", rs.Errors.ToArray()), true, ETypeAlert.Error);
                return false;
            }
            catch (Exception ex)
            {
                await _messages.Show(string.Join(",", rs.Errors.ToArray()), true, ETypeAlert.Error);
                return false;
            }
        }

        /// <summary>
        /// Sends every bank slip of Session.SaleCurrent to the base endpoint in one POST. Returns
        /// true only when the envelope's Success is true; otherwise the reasons are left in
        /// Session.SaleCurrent.Errors for the caller to read.
        /// </summary>
        public async Task<bool> GenerateBankSlip()
        {
            string uriActionString = EndPoint.BankSlipOnline;

            try
            {
                // Clearing first makes the sale's Errors reflect only this attempt; both failure
                // branches below append to it.
                Session.SaleCurrent.Errors.Clear();

                // Each slip is projected to a flat payload. ClientId comes from the sale, not the
                // slip, so every slip is sent with the sale's client. Select is lazy, so these
                // values are read when the list is serialized, still inside the try.
                var _List = Session.SaleCurrent.BankSlip.Select(_r => new
                {
                    _r.CompanyId,
                    _r.SaleId,
                    Session.SaleCurrent.ClientId,
                    _r.BankSlipId,
                    _r.CreatedAt,
                    _r.DueDate,
                    _r.DateDocument,
                    _r.Barcode,
                    _r.DigitableLine,
                    _r.OurNumber,
                    _r.DVOurNumber,
                    _r.NumberDocument,
                    _r.Installments,
                    _r.InstallmentsNumber,
                    _r.Value,
                    _r.DateCancellation,
                    _r.ReasonCancellation,
                    _r.AccountBankId,
                    _r.PercentInterest,
                    _r.PercentMonth,
                    _r.DaysToProtest,
                    _r.PercentDiscount,
                    _r.Instruction,
                    _r.SendMailTodayDueDate,
                    _r.SendMailPaymentThanks,
                    _r.SendMailBeforeDueDate,
                    _r.SendMailBeforeDueDateDays,
                    _r.SendMailFirstAfterDueDate,
                    _r.SendMailFirstAfterDueDateDays,
                    _r.SendMailSecondAfterDueDate,
                    _r.SendMailSecondAfterDueDateDays,
                    _r.SendSMSTodayDueDate,
                    _r.SendSMSPaymentThanks,
                    _r.SendSMSBeforeDueDate,
                    _r.SendSMSBeforeDueDateDays,
                    _r.SendSMSFirstAfterDueDate,
                    _r.SendSMSFirstAfterDueDateDays,
                    _r.SendSMSSecondAfterDueDate,
                    _r.SendSMSSecondAfterDueDateDays

                });

                string json = _List.JsonSerialize();

                HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(uriActionString, httpContent);
                var retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());

                // Success is judged by the body's Success field, not the HTTP status.
                if (retorno.Success)
                    return true;

                // On a refusal the flag is raised, the server error list is logged against the
                // URL, and the same errors are appended to the sale.
                Session.StatusSync.ErrorApi = true;
                _repositoryLogApp.Add(retorno.Errors, uriActionString);

                Session.SaleCurrent.Errors.AddRange(retorno.Errors);
            }
            catch (Exception ex)
            {
                // Any exception, including an unreadable body, leaves two fixed connection
                // messages on the sale, with no log entry or flag.
                var errors = new List<string>()
                {
                    "Não foi possível enviar o(s) boletos",
                    "Verifique sua conexão com a internet e tente novamente"
                };
                
                Session.SaleCurrent.Errors.AddRange(errors);
            }

            return false;
        }

        /// <summary>
        /// Same flow as GenerateBankSlip but posts to "/loose". Each payload drops SaleId and adds
        /// the slip's LooseId plus the payment condition id of the sale's first payment condition.
        /// </summary>
        public async Task<bool> GenerateBankSlipLoose()
        {
            string uriActionString = EndPoint.BankSlipOnline + "/loose";

            try
            {
                Session.SaleCurrent.Errors.Clear();

                // When SalePaymentCondition is empty, FirstOrDefault yields null and reading
                // PaymentConditionId throws during serialization. That lands in the catch below as
                // the generic messages.
                var _List = Session.SaleCurrent.BankSlip.Select(_r => new
                {
                    _r.CompanyId,
                    Session.SaleCurrent.ClientId,
                    _r.BankSlipId,
                    _r.CreatedAt,
                    _r.DueDate,
                    _r.DateDocument,
                    _r.Barcode,
                    _r.DigitableLine,
                    _r.OurNumber,
                    _r.DVOurNumber,
                    _r.NumberDocument,
                    _r.Installments,
                    _r.InstallmentsNumber,
                    _r.Value,
                    _r.DateCancellation,
                    _r.ReasonCancellation,
                    _r.AccountBankId,
                    _r.PercentInterest,
                    _r.PercentMonth,
                    _r.DaysToProtest,
                    _r.PercentDiscount,
                    _r.Instruction,
                    _r.SendMailTodayDueDate,
                    _r.SendMailPaymentThanks,
                    _r.SendMailBeforeDueDate,
                    _r.SendMailBeforeDueDateDays,
                    _r.SendMailFirstAfterDueDate,
                    _r.SendMailFirstAfterDueDateDays,
                    _r.SendMailSecondAfterDueDate,
                    _r.SendMailSecondAfterDueDateDays,
                    _r.SendSMSTodayDueDate,
                    _r.SendSMSPaymentThanks,
                    _r.SendSMSBeforeDueDate,
                    _r.SendSMSBeforeDueDateDays,
                    _r.SendSMSFirstAfterDueDate,
                    _r.SendSMSFirstAfterDueDateDays,
                    _r.SendSMSSecondAfterDueDate,
                    _r.SendSMSSecondAfterDueDateDays,
                    PaymentConditionId= Session.SaleCurrent.SalePaymentCondition.FirstOrDefault().PaymentConditionId,
                    _r.LooseId
                });

                string json = _List.JsonSerialize();

                HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(uriActionString, httpContent);
                var retorno = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());
                
                if (retorno.Success)
                    return true;

                // A refused request raises the flag, logs the server errors and copies them onto
                // the current sale, as in GenerateBankSlip.
                Session.StatusSync.ErrorApi = true;
                _repositoryLogApp.Add(retorno.Errors, uriActionString);

                Session.SaleCurrent.Errors.AddRange(retorno.Errors);
            }
            catch (Exception ex)
            {
                // Exceptions add two fixed messages about the order not being sent to the sale's
                // errors.
                var errors = new List<string>()
                {
                    "Não foi possível enviar o pedido",
                    "Verifique sua conexão com a internet e tente novamente"
                };

                Session.SaleCurrent.Errors.AddRange(errors);
            }

            return false;
        }

        /// <summary>
        /// Shared exception handler: raises the global API error flag and logs the message, or an
        /// empty string when it is null, against the given URL. The generic alert is shown only
        /// when asked. Being async void, callers cannot await it, and they continue before any
        /// alert finishes.
        /// </summary>
        async void ExceptionLog(System.Exception ex, bool showMessageError, string uriActionString)
        {
            Session.StatusSync.ErrorApi = true;
            _repositoryLogApp.Add(ex.Message ?? "", uriActionString);

            if (showMessageError)
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error);
        }
        
        /// <summary>
        /// When the user has a bank-slip sequence value, pushes it through
        /// ServiceApplicationUserApi using this class's client and headers. It returns true when
        /// that response's Errors list is non-null. With no sequence value it sends nothing and
        /// returns true.
        /// </summary>
        public async Task<bool> PutSequenceBankSlip()
        {
            if(Session.ApplicationUser.BankSlipSequence.HasValue)
            {
                ServiceApplicationUserApi _serviceApplication = new ServiceApplicationUserApi(_httpClient);
                var rs = await _serviceApplication.UpdateBankSlipSequence();
                return rs.Errors != null;

            }
            return true;
        }

        /// <summary>
        /// Fetches a transfer receipt as a string envelope, optionally asking the server to mail
        /// it. The bool is interpolated as "True" or "False", e.g. "...&amp;sendMail=False". A
        /// failed status returns a new envelope with only the server's Errors, and an exception
        /// shows the generic alert and returns the empty envelope.
        /// </summary>
        public async Task<SyncView<string>> GetReceipt(Guid bankSlipTransferToOwnerId, bool sendMail = false)
        {
            var rs = new SyncView<string>();
            try
            {
                var uriActionString = $"{EndPoint.BalanceBankSlipGetReceipt}?bankSlipTransferToOwnerId={bankSlipTransferToOwnerId}&sendMail={sendMail}";

                var response = await _httpClient.GetAsync(uriActionString);
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<SyncView<string>>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode)
                    rs = result;
                else
                    rs.Errors = result.Errors;
            }
            catch (Exception ex)
            {
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1, false);
            }
            return rs;
        }
    }    
}
