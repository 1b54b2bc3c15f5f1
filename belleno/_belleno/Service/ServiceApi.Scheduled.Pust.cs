/*
 * Sends scheduled entries to the web API as JSON. One method records the outcome of a visit; the
 * other creates or updates an entry. Each copies only the needed ScheduledView fields into an
 * anonymous object, serializes it with ExtensionsMethods.JsonSerialize and returns a
 * SyncViewResponse. Its Errors are empty on success, hold the server's errors on a rejected call,
 * or hold a fixed message plus the exception text when anything throws.
 */
using _belleno.Common;
using _belleno.Repository;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace _belleno.Service
{
    public partial class ServiceScheduledApi
    {
        public async Task<Model.Global.Resume.SyncViewResponse> PutVisited(Model.Commercial.Resume.ScheduledView obj)
        {
            Model.Global.Resume.SyncViewResponse rs = new Model.Global.Resume.SyncViewResponse();

            try
            {
                string uriActionString = EndPoint.Scheduled + "/bo/visited";

                // Only these four fields reach the server; other ScheduledView values are not
                // sent.
                var objRS = new
                {
                    ScheduledId = obj.ScheduledId,
                    StatusScheduled = obj.StatusScheduled,
                    Observation = obj.Observation,
                    DateVisited = obj.DateVisited
                };

                var jsonContent = ExtensionsMethods.JsonSerialize(objRS);

                var stringContent = new StringContent(jsonContent, System.Text.Encoding.UTF8, "application/json");

                // The visit update goes out as a POST to the visited path.
                var response = await _httpClient.PostAsync(uriActionString, stringContent);

                var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());

                if (response.IsSuccessStatusCode)
                {
                    // Success returns the empty local response, not the server's body.
                    return rs;
                }
                // Here failure is judged by the HTTP status, and the server's errors are logged
                // with the URI before being copied.
                _repositoryLogApp.Add(responseObj.Errors, uriActionString);
                rs.Errors = responseObj.Errors.ToList();
            }
            catch (Exception ex)
            {
                rs.Errors = new System.Collections.Generic.List<String>()
                {
                    "Não foi possível atualizar agendamento",
                    ex.Message
                };
            }
            return rs;
        }

        public async Task<Model.Global.Resume.SyncViewResponse> PostPutSaleOnline(Model.Commercial.Resume.ScheduledView obj)
        {
            Model.Global.Resume.SyncViewResponse rs = new Model.Global.Resume.SyncViewResponse();

            try
            {
                string uriActionString = EndPoint.Scheduled + "/bo";

                var objRQ = new
                {
                    ScheduledId = obj.ScheduledId,
                    TypeScheduled = obj.TypeScheduled,
                    TypeRemember = obj.TypeRemember,
                    RememberTime = obj.RememberTime,
                    ScheduledDateFix = obj.ScheduledDateFix,
                    ScheduledDayFix = obj.ScheduledDayFix,
                    DateScheduled = obj.DateScheduled,
                    DateScheduledEnd = obj.DateScheduledEnd,
                    ClientId = obj.ClientId,
                    ApplicationUserId = obj.ApplicationUserId,
                    Observation = obj.Observation
                };

                var jsonContent = ExtensionsMethods.JsonSerialize(objRQ);

                var stringContent = new StringContent(jsonContent, System.Text.Encoding.UTF8, "application/json");

                HttpResponseMessage response;
                // New selects POST to create and otherwise PUT to update; both use the same URI
                // and body.
                if (obj.New)
                    response = await _httpClient.PostAsync(uriActionString, stringContent);
                else
                    response = await _httpClient.PutAsync(uriActionString, stringContent);

                var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());

                // Success is read from the parsed body's Success flag, not the HTTP status, and on
                // success the server's own response is returned. Failures are not logged in this
                // method.
                if (responseObj.Success)
                {
                    return responseObj;
                }
                
                rs.Errors = responseObj.Errors.ToList();
            }
            catch (Exception ex)
            {
                rs.Errors = new System.Collections.Generic.List<String>()
                {
                    "Não foi possível atualizar / cadastrar agendamento",
                    ex.Message
                };
            }
            return rs;
        }
    }
}
