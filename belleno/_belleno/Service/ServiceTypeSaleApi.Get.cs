/*
 * Syncs sale types from the web API into the local repository and reports success as a bool. The
 * URI appends Session.Dashboard.LastSyncSincWeb to the endpoint. Each returned TypeSale is stored
 * with AddOrUpdate(…, true) through a generic Repository<TypeSale>.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace _belleno.Service
{
    public partial class ServiceTypeSaleApi
    {
        public async Task<bool> GetTypeSale()
        {
            string uriActionString = EndPoint.TypeSale +
                Session.Dashboard.LastSyncSincWeb;

            try
            {
                var response = await _httpClient.GetAsync(uriActionString);

                if (response.IsSuccessStatusCode)
                {
                    var responseObj = JsonConvert.DeserializeObject<SyncView<System.Collections.Generic.IEnumerable<TypeSale>>>(response.Content.ReadAsStringAsync().Result);

                    // A success without Data returns false, as do HTTP failures and exceptions
                    // once they are logged.
                    if (responseObj.Data == null)
                        return false;

                    // An empty list still counts as success: nothing is stored and true is
                    // returned.
                    if (responseObj.Data.Any())
                    {
                        var _repositoryTypeSale = new Repository<TypeSale>();
                        foreach (var _typeSale in responseObj.Data)
                        {
                            _repositoryTypeSale.AddOrUpdate(_typeSale, true);
                        }
                    }
                    return true;
                }
                else
                {
                    // On a failed status the raw body is logged with the URI, and the method then
                    // falls through to false.
                    _repositoryLogApp.Add(response.Content.ReadAsStringAsync().Result.ToString(), uriActionString);
                }
            }
            catch (Exception ex)
            {
                // Not awaited. With showMessageError false, the flag and log are written
                // synchronously before the method returns false.
                ExceptionLog(ex, false, uriActionString);
            }

            return false;
        }

        /// <summary>
        /// Sets Session.StatusSync.ErrorApi and logs the message before any await, so callers that
        /// do not await it still see both. The alert appears only when showMessageError is true.
        /// </summary>
        private async void ExceptionLog(Exception ex, bool showMessageError, string uriActionString)
        {
            Session.StatusSync.ErrorApi = true;
            _repositoryLogApp.Add(ex.Message ?? "", uriActionString);

            if (showMessageError)
            {
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)",
                       true, ETypeAlert.Error, 1, true, false);
            }
        }
    }
}
