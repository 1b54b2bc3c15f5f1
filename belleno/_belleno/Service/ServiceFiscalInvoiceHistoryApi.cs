/*
 * Client for the fiscal invoice endpoints: it lists invoices, fetches details and print data for a
 * sale, sends and cancels invoices, downloads the PDF and updates the invoice sequence. All
 * requests share a static HttpClient that the constructor sets up with JSON Accept and the session
 * bearer token. Send builds its body partly from Session.SaleCurrent. GetPDFBySaleId passes the
 * returned link to ServiceFile for a native download. CancelNFSe delegates to
 * ServiceNFSeHistoryApi and reshapes its answer. Depending on the method, failures are logged and
 * shown as an alert, returned in Errors, or left to propagate.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Fiscal;
using _belleno.Model.Fiscal.Resume;
using _belleno.Model.Global;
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

    public class ServiceFiscalInvoiceHistoryApi : ContentPage
    {
        protected readonly Common.Messages _messages = new Common.Messages();
        /// <summary>
        /// Static and shared by every instance, so each constructor run swaps the client for all of
        /// them.
        /// </summary>
        static HttpClient _httpClient = new HttpClient();
        private readonly ServiceFile _serviceFile = new ServiceFile();
        protected readonly RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        /// <summary>
        /// Only a client built here gets headers. It reads Session.ApplicationUser.AccessToken, so
        /// a session user must exist when no client is passed.
        /// </summary>
        public ServiceFiscalInvoiceHistoryApi(HttpClient httpClient = null)
        {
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

        public async Task<SyncViewPaging<List<FiscalInvoiceView>>> GetList(int page = 1, bool _onlyAuthorized = false, DateTime? dateStart = null, DateTime? dateEnd = null, string filter = "", string order = "CreatedAt", string direction = "DESC", int records = 15)
        {
            var rs = new SyncViewPaging<List<FiscalInvoiceView>>();
            try
            {
                string dateStartURL = dateStart.HasValue ? string.Format("{0:yyyy-MM-dd}", dateStart) : "";
                string dateEndURL = dateEnd.HasValue ? string.Format("{0:yyyy-MM-dd}", dateEnd) : "";
                // The flag is appended only when true. For example, false leaves onlyAuthorized
                // out of the query entirely instead of sending false.
                var onlyAuthorized = _onlyAuthorized ? "&onlyAuthorized=true" : "";
                var uri = $"{_belleno.Common.EndPoint.FiscalInvoice}?records={records}&page={page}&order={order}&direction={direction}&filter={filter}&dateStart={dateStartURL}&dateEnd={dateEndURL}{onlyAuthorized}";
                var response = await _httpClient.GetAsync(uri);
                // Parsing happens before the status check, so an unparsable body goes to the
                // catch, which logs a fixed text and shows the alert.
                var json = JsonConvert.DeserializeObject<SyncViewPaging<List<FiscalInvoiceView>>>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                    rs = json;
                else
                {
                    _repositoryLogApp.Add($"{response.StatusCode}", _belleno.Common.EndPoint.FiscalInvoice);
                    await _messages.Show(msg: "Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", error: true, typeAlert: ETypeAlert.Error, timeSnack: 1, cancel: true);
                }
            }
            catch (Exception)
            {
                _repositoryLogApp.Add("Erro ao listar as NF-e", _belleno.Common.EndPoint.FiscalInvoice);
                await _messages.Show(msg: "Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", error: true, typeAlert: ETypeAlert.Error, timeSnack: 1, cancel: true);
            }
            return rs;
        }

        /// <summary>
        /// No try/catch is used here.
        /// </summary>
        public async Task<FiscalInvoiceView> GetListDetail(Guid saleId)
        {
            var rs = new FiscalInvoiceView();
            var uri = $"{_belleno.Common.EndPoint.FiscalInvoiceDetail}?saleId={saleId}";
            var response = await _httpClient.GetAsync(uri);
            // On a failed status the empty FiscalInvoiceView created above is returned, after
            // logging and the alert.
            var json = JsonConvert.DeserializeObject<SyncView<FiscalInvoiceView>>(response.Content.ReadAsStringAsync().Result);
            if (response.IsSuccessStatusCode)
                rs = json.Data;
            else
            {
                _repositoryLogApp.Add($"{response.StatusCode}", _belleno.Common.EndPoint.FiscalInvoiceDetail);
                await _messages.Show(msg: "Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", error: true, typeAlert: ETypeAlert.Error, timeSnack: 1, cancel: true);
            }
            return rs;
        }

        public async Task<FiscalInvoice> CancelFiscalInvoice(string json)
        {
            // A null endpoint becomes an empty string, which is also the address ExceptionLog
            // records if the post throws.
            var uriActionString = _belleno.Common.EndPoint.FiscalInvoiceCancel ?? "";
            try
            {
                // The body is posted exactly as the caller serialized it.
                HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(uriActionString, httpContent);
                var json2 = JsonConvert.DeserializeObject<SyncView<FiscalInvoice>>(response.Content.ReadAsStringAsync().Result.ToString());
                // json2.Data is returned whether Success is true or not. On failure the errors are
                // only logged, under a fixed label, and are not copied into the result.
                if (json2.Success == true)
                    return json2.Data;
                else
                {
                    _repositoryLogApp.Add(json2.Errors, "Sem detalhes");
                    return json2.Data;
                }
            }
            catch (Exception ex)
            {
                // Passing false sets the sync error flag and logs without an alert, and the caller
                // receives two fixed error lines instead.
                ExceptionLog(ex, false, uriActionString);
                return new FiscalInvoice() { Errors = new List<string>() { "Erro ao tentar cancelar a NF-e", "Tente novamente mais tarde" } };
            }
        }

        /// <summary>
        /// The NFS-e goes through its own cancel route; its answer is given in the NF-e cancel's
        /// shape, so the cancel popup reads both alike.
        /// </summary>
        public async Task<FiscalInvoice> CancelNFSe(string json)
        {
            // A null from the NFS-e service becomes fixed error lines, so this method itself never
            // returns null.
            var nfse = await new ServiceNFSeHistoryApi().CancelNFSe(json);
            if (nfse == null)
                return new FiscalInvoice() { Errors = new List<string>() { "Erro ao tentar cancelar a NFS-e", "Tente novamente mais tarde" } };

            // Only a Canceled NFS-e status maps to the homologated-cancel value; every other
            // status maps to the not-homologated one.
            return new FiscalInvoice()
            {
                Errors = nfse.Errors,
                MessageResult = nfse.MessageResult,
                Client = nfse.Client,
                CreatedAt = nfse.CreatedAt,
                Number = nfse.Number,
                Serie = nfse.Serie,
                KeyAccess = nfse.KeyAccess,
                FiscalInvoiceStatus = nfse.NFSeStatus == ENFSeStatus.Canceled ? EFiscalInvoiceStatus.CancelamentoDeFiscalInvoiceHomologado : EFiscalInvoiceStatus.CancelamentoDeNFeNaoHomologado
            };
        }

        public async Task<FiscalInvoiceView> Send(Guid saleId, bool resend = false)
        {
            var uriActionString = _belleno.Common.EndPoint.FiscalInvoiceSendBySaleId ?? "";
            try
            {
                var saleId2 = saleId;
                // A null value, rather than an empty list, is sent when there are no referenced
                // invoices. The keys are read from Session.SaleCurrent only when it is this sale.
                var fiscalInvoiceReferenceds = Session.SaleCurrent.SaleId == saleId && Session.SaleCurrent.FiscalInvoiceReferenced.Any() ? Session.SaleCurrent.FiscalInvoiceReferenced.Select(fr => new { fr.KeyAccess }) : null;
                // The sale check above reads Session.SaleCurrent even on a resend, so it must be
                // non-null on every call. A resend sends all freight and volume fields as null;
                // otherwise they come from Session.SaleCurrent.FiscalInvoice, which must then be
                // set.
                var typeFreight = resend ? null : Session.SaleCurrent.FiscalInvoice.TypeFreight;                
                var kindVolume = resend ? null : Session.SaleCurrent.FiscalInvoice.KindVolume;
                var quantityVolume = resend ? null : Session.SaleCurrent.FiscalInvoice.QuantityVolume;
                var valueFreight = resend ? null : Session.SaleCurrent.FiscalInvoice.ValueFreight;
                var shippingTransportId = resend ? null : Session.SaleCurrent.FiscalInvoice.ShippingTransportId;               
                var paramString = new
                {
                    SaleId = saleId2,
                    FiscalInvoiceReferenced = fiscalInvoiceReferenceds,
                    TypeFreight = typeFreight,
                    KindVolume = kindVolume,
                    QuantityVolume = quantityVolume,
                    ValueFreight = valueFreight,
                    ShippingTransportId = shippingTransportId

                };
                var jsonUserAuthentication = paramString.JsonSerialize();
                var content = new StringContent(jsonUserAuthentication, Encoding.UTF8, "application/json");
                var response = await _httpClient.PostAsync(uriActionString ?? "", content);
                var json2 = JsonConvert.DeserializeObject<SyncView<FiscalInvoiceView>>(response.Content.ReadAsStringAsync().Result.ToString());
                // On a failed status the server's Errors are copied into a new view, and nothing
                // is logged or shown, so displaying them is left to the caller.
                if (response.IsSuccessStatusCode)
                    return json2.Data;
                else
                    return new FiscalInvoiceView() { Errors = json2.Errors.ToList() };
            }
            catch (Exception)
            {
                // Any exception, from the network or from parsing, becomes these two fixed
                // messages.
                return new FiscalInvoiceView() { Errors = new List<string>() { "Não foi possível enviar a NF-e", "Verifique sua conexão com a internet e tenta novamente" } };
            }
        }

        public async Task<FileView> GetPDFBySaleId(Guid saleId)
        {
            try
            {
                var uri = $"{_belleno.Common.EndPoint.FiscalInvoiceFiles}?saleId={saleId}";
                var response = await _httpClient.GetAsync(uri);
                var json = JsonConvert.DeserializeObject<SyncView<FileView>>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                {
                    // FormatLinkURL turns the returned link into the URL that is both downloaded
                    // as a PDF and stored in Pdf on the result.
                    var rs = await _serviceFile.SaveDocument(new Uri(json.Data.Pdf.FormatLinkURL()), ETypeFile.PDF);
                    rs.Pdf = json.Data.Pdf.FormatLinkURL();
                    return rs;
                }
                else
                    await _messages.Show(msg: "Ocorreu um erro. Tente novamente", error: true, typeAlert: ETypeAlert.Error, timeSnack: 1, cancel: true);

            }
            catch (Exception)
            {
                return new FileView() { HasError = true };
            }

            // Reached only after a failed status and its alert; the caller gets HasError set, just
            // as when an exception is caught.
            return new FileView() { HasError = true };
        }

        public async Task<Model.Commercial.Sale> GetToPrint(Guid saleId)
        {
            // There is no try/catch here, so network and parse exceptions propagate. A failed
            // status yields an empty Sale after logging and the alert.
            var uri = $"{_belleno.Common.EndPoint.FiscalInvoice}/detail/print?saleId={saleId}";
            var response = await _httpClient.GetAsync(uri);
            var json = JsonConvert.DeserializeObject<SyncView<Model.Commercial.Sale>>(response.Content.ReadAsStringAsync().Result);
            if (response.IsSuccessStatusCode)
                return json.Data;
            else
            {
                _repositoryLogApp.Add($"{response.StatusCode}", _belleno.Common.EndPoint.FiscalInvoice);
                await _messages.Show(msg: "Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", error: true, typeAlert: ETypeAlert.Error, timeSnack: 1, cancel: true);
                return new Model.Commercial.Sale();
            }
        }

        public async Task<SyncViewResponse> UpdateSequence(int sequence)
        {
            try
            {
                var uri = $"{_belleno.Common.EndPoint.FiscalInvoiceUpdateSequence}?fiscalInvoiceSequence={sequence}";
                // PUT with no body; the new sequence travels only in the query string.
                var response = await _httpClient.PutAsync(uri, null);
                var json = JsonConvert.DeserializeObject<SyncViewResponse>(response.Content.ReadAsStringAsync().Result);
                if (response.IsSuccessStatusCode)
                {
                    // The local parameters are updated only after the server accepts the sequence.
                    // A failed status is logged, and the parsed body is returned either way.
                    var serviceParametersFiscalInvoiceFlexDocs = new ServiceParametersFiscalInvoiceFlexDocs();
                    serviceParametersFiscalInvoiceFlexDocs.UpdateSequencce(sequence);
                }
                else
                {
                    _repositoryLogApp.Add($"{response.StatusCode}", _belleno.Common.EndPoint.FiscalInvoiceUpdateSequence);
                }

                return json;
            }
            catch (Exception)
            {
                return new SyncViewResponse()
                {
                    Errors = new List<string>() { "Não foi possível atualizar a sequência da NF-e", "Verifique sua conexão com a internet e tenta novamente" }
                };
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. The error flag and log entry are
        /// written before the alert, and the alert is shown only when showMessageError is true.
        /// </summary>
        private async void ExceptionLog(Exception ex, bool showMessageError, string uriActionString)
        {
            Session.StatusSync.ErrorApi = true;
            _repositoryLogApp.Add(ex.Message ?? "", uriActionString);
            if (showMessageError)
                await _messages.Show(msg: "Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", error: true, typeAlert: ETypeAlert.Error, timeSnack: 1, cancel: true);
        }
    }
}
