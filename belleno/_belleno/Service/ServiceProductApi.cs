/*
 * Synchronises products between the server and local storage, saves a single product with its
 * photos, and fetches the product catalog. GetProduct downloads products with the shared
 * HttpClient, stores each one through RepositoryProduct and logs failures, returning only a bool.
 * PostPutProduct2 builds its own RestSharp client so it can send a multipart request: the
 * product's JSON goes in a form field and up to three photo files go alongside it, and the
 * server's photo paths are copied back onto the product. GetCatalog returns the server's catalog
 * string and shows any failure as an alert.
 */
using _belleno.Common;
using _belleno.Model.Commercial;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using static _belleno.Common.Enums;
using Xamarin.Forms;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;

namespace _belleno.Service
{
    public class ServiceProductApi : ContentPage
    {
        protected Messages _messages = new Messages();
        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();
        /// <summary>
        /// Static and replaced by every constructor call, as in the other service classes.
        /// </summary>
        private static HttpClient _httpClient;

        public ServiceProductApi(HttpClient httpClient = null)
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

        /// <summary>
        /// Downloads products, saves them locally and returns true on success.
        /// </summary>
        public async Task<bool> GetProduct(bool loadDefault = false)
        {
            // The last web sync value from the dashboard is appended directly to the product
            // endpoint, with no separator or query key added.
            string uriActionString = EndPoint.Product + Session.Dashboard.LastSyncSincWeb;
            try
            {
                var response = await _httpClient.GetAsync(uriActionString);
                if (response.IsSuccessStatusCode)
                {
                    var rs = JsonConvert.DeserializeObject<SyncView<IEnumerable<Product>>>(response.Content.ReadAsStringAsync().Result);
                    // A null data list returns false, as do HTTP errors and exceptions once
                    // they are logged.
                    if (rs.Data == null)
                    {
                        return false;
                    }
                    // An empty list still returns true, but nothing is stored and the default
                    // products for sale are not reloaded.
                    if (rs.Data.Any())
                    {
                        var repositoryProduct = new RepositoryProduct();
                        foreach (var item in rs.Data)
                            repositoryProduct.AddOrUpdate(item, isSyncProcess: true);

                        if (loadDefault)
                            Session.LoadDefaultProductsForSale(true);
                    }
                    return true;
                }
                else
                {
                    // On an HTTP error the raw body is logged together with the URL, and the
                    // method returns false.
                    string errors = response.Content.ReadAsStringAsync().Result.ToString() ?? "";
                    _repositoryLogApp.Add(errors, uriActionString);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged without showing any message to the user.
                ExceptionLog(ex, false, uriActionString);
            }
            return false;
        }

        /// <summary>
        /// Sends a new product with POST, or an existing one with PUT, depending on obj.New. It
        /// returns obj, carrying either the server's photo paths or an error list. obj.Errors must
        /// be non-null.
        /// </summary>
        public async Task<Product> PostPutProduct2(Product obj)
        {
            try
            {
                obj.Errors.Clear();
                string uriActionString = EndPoint.ProductOnline;

                // A separate RestSharp client is used here instead of the shared HttpClient, so
                // the bearer token is added to the request itself.
                var _client = new RestClient(uriActionString);
                _client.Timeout = -1;

                var _request = new RestRequest();
                // Replaces the request created on the line above with one that has the right
                // method.
                _request = obj.New ? new RestRequest(Method.POST) : new RestRequest(Method.PUT);

                var _repository = new Repository.Repository<Product>();

                object TypeUotaxedAliquot = null;
                // Brand and category are each sent one of two ways: if a new one exists, only its
                // Name is sent and the id is null; otherwise the existing id is sent as a string.
                // TributeNCMId is null whenever TributeNCMNew is set.
                var data = new
                {
                    obj.ProductId,
                    obj.Name,
                    obj.Price,
                    obj.PriceMin,
                    obj.PriceMax,
                    obj.PurchasePrice,
                    obj.QuantityStock,
                    obj.Weight,
                    obj.NCM,
                    obj.CEST,
                    obj.cEAN,
                    obj.cEANTrib,
                    obj.CSOSNNOTaxpayer,
                    obj.CSOSNTaxpayer,
                    obj.Active,
                    obj.TypeUnitId,
                    BrandNew = obj.BrandNew == null ? null : new { obj.BrandNew.Name },
                    BrandId = obj.BrandNew == null ? obj.BrandId.ToString() : null,
                    obj.CompanyId,
                    CategoryNew = obj.CategoryNew == null ? null : new { obj.CategoryNew.Name },
                    CategoryId = obj.CategoryNew == null ? obj.CategoryId.ToString() : null,
                    obj.Code,
                    obj.CFOPInState,
                    obj.CFOPOutState,
                    obj.PercentPaymentCommission,
                    obj.CodeBenefit,
                    TributeNCMId = obj.TributeNCMNew == null ? obj.TributeNCMId.ToString() : null,
                    TypeUotaxedAliquot,
                    obj.DeletePhoto1,
                    obj.DeletePhoto2,
                    obj.DeletePhoto3,
                    obj.Description,
                    obj.TypeProduct,
                    obj.CodeService,
                    obj.CodeTributedService,
                    obj.AliquotPIS,
                    obj.AliquotCOFINS,
                    obj.AliquotINSS,
                    obj.AliquotIR,
                    obj.AliquotCSLL,
                    obj.AliquotISS,
                    obj.Cnae
                };

                var request = data.JsonSerialize();
                _request.AddHeader("Authorization", "Bearer " + Session.ApplicationUser.AccessToken);
                // Multipart is forced so that the product JSON travels as the "Product" form field
                // even when no photos are attached.
                _request.AlwaysMultipartFormData = true;
                _request.AddParameter("Product", request);
                // A photo is uploaded only when it is new or edited, and the Photo1–3 values are
                // passed to AddFile as file paths.
                if (obj.HasNewOrEditPhoto1)
                {
                    _request.AddFile("Photo1", obj.Photo1);
                }

                if (obj.HasNewOrEditPhoto2)
                {
                    _request.AddFile("Photo2", obj.Photo2);
                }

                if (obj.HasNewOrEditPhoto3)
                {
                    _request.AddFile("Photo3", obj.Photo3);
                }

                var response = await _client.ExecuteAsync(_request);

                SyncView<Product> rs = JsonConvert.DeserializeObject<SyncView<Product>>(response.Content);
                // On a successful response, the path and thumbnail of each uploaded photo are
                // replaced with the server's values; photos that were not uploaded keep their
                // current values.
                if (response.IsSuccessful)
                {
                    if (obj.HasNewOrEditPhoto1)
                    {
                        obj.Photo1 = rs.Data.Photo1;
                        obj.PhotoThumbnail1 = rs.Data.PhotoThumbnail1;
                    }

                    if (obj.HasNewOrEditPhoto2)
                    {
                        obj.Photo2 = rs.Data.Photo2;
                        obj.PhotoThumbnail2 = rs.Data.PhotoThumbnail2;
                    }

                    if (obj.HasNewOrEditPhoto3)
                    {
                        obj.Photo3 = rs.Data.Photo3;
                        obj.PhotoThumbnail3 = rs.Data.PhotoThumbnail3;
                    }
                    return obj;
                }
                else
                {
                    // Server errors are logged with the URL and also returned on obj.
                    _repositoryLogApp.Add(rs.Errors, uriActionString);
                    obj.Errors = rs.Errors.ToList();
                    return obj;
                }
            }
            catch (Exception ex)
            {
                Session.StatusSync.ErrorApi = true;
                List<string> listError = new List<string>()
                    {
                        "Não foi possível cadastrar / atualizar",
                        "Verifique sua conexão com a internet e tente novamente"
                    };
                obj.Errors = listError;
                return obj;
            }
        }

        /// <summary>
        /// Being async void, this cannot be awaited, so the caller goes on before any message is
        /// shown. It always flags ErrorApi and logs the exception message together with the URL.
        /// </summary>
        private async void ExceptionLog(Exception ex, bool showMessageError, string uriActionString)
        {
            Session.StatusSync.ErrorApi = true;
            _repositoryLogApp.Add(ex.Message ?? "", uriActionString);

            if (showMessageError)
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1, true);
        }

        /// <summary>
        /// Returns the catalog as a string in a SyncView. On any failure it returns an empty
        /// SyncView and shows an alert instead.
        /// </summary>
        public async Task<SyncView<string>> GetCatalog()
        {
            SyncView<string> rs = new SyncView<string>();
            try
            {
                string uriActionString = EndPoint.Product + "/catalog";
                var response = await _httpClient.GetAsync(uriActionString);
                var catalog = JsonConvert.DeserializeObject<SyncView<string>>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode)
                {
                    rs = catalog;
                }
                else
                {
                    // The server's error strings are joined with commas into a single alert.
                    await _messages.Show(string.Join(",", catalog.Errors.ToArray()), true, ETypeAlert.Error);
                }
            }
            catch (Exception ex)
            {
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error);
            }

            return rs;
        }
    }
}
