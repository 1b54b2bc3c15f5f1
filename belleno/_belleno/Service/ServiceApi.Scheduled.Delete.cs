/*
 * Deletes one scheduled entry, or its whole series when allSeries is true, through the web API.
 * The result is a ScheduledView that carries only errors. On a failed status the server's errors
 * are copied, the status code is logged with the URI and an error alert is shown; on success the
 * returned view is empty. Nothing is caught here, so request or parsing exceptions reach the
 * caller.
 */
using _belleno.Common;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace _belleno.Service
{
    public partial class ServiceScheduledApi
    {
        public async Task<Model.Commercial.Resume.ScheduledView> DeleteScheduled(Guid scheduledId, bool allSeries)
        {
            Model.Commercial.Resume.ScheduledView rs = new Model.Commercial.Resume.ScheduledView();

            string uriActionString = allSeries ? string.Format("{0}/bo/all-series?scheduledId={1}", EndPoint.Scheduled, scheduledId)
                : string.Format("{0}/bo?scheduledId={1}", EndPoint.Scheduled, scheduledId);

            var response = await _httpClient.DeleteAsync(uriActionString);

            // The body is parsed before the status check, so a failure response must still carry a
            // JSON body whose Errors is not null.
            var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewResponse>(response.Content.ReadAsStringAsync().Result);

            if (!response.IsSuccessStatusCode)
            {
                rs.Errors = responseObj.Errors.ToList();
                _repositoryLogApp.Add(string.Format("{0}", response.StatusCode), uriActionString);
                await _messages.Show("Ocorreu um erro. Verifique os alertas na tela principal do 360 (ícone sininho)", true, _belleno.Common.Enums.ETypeAlert.Error, 1, true, false);
            }
            return rs;
        }
    }
}
