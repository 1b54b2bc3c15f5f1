/*
 * Reads scheduled entries from the web API, either as a paged and filtered list or for a single
 * client. Both methods build a query URI on EndPoint.Scheduled, send a GET through the shared
 * static client and parse the JSON body. On a failed status or any exception, the result's Errors
 * hold a fixed message followed by either a retry hint or the exception text.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace _belleno.Service
{
    public partial class ServiceScheduledApi
    {
        /// <summary>
        /// Static, so every instance of the class shares one client. The constructor replaces it
        /// each time an instance is built, so the instance constructed last decides the headers for
        /// all of them.
        /// </summary>
        private static HttpClient _httpClient = new HttpClient();

        public async Task<Model.Global.Resume.SyncViewPaging<List<Model.Commercial.Resume.ScheduledView>>> GetList(int page = 1,
            DateTime? dateStart = null,
            DateTime? dateEnd = null, Guid? applicationUserIdSalesman = null,
            string filter = "", EStatusScheduled statusScheduled = EStatusScheduled.All, string order = "DateScheduled",
            string direction = "ASC", int records = 100)
        {
            Model.Global.Resume.SyncViewPaging<List<Model.Commercial.Resume.ScheduledView>> rs = new Model.Global.Resume.SyncViewPaging<List<Model.Commercial.Resume.ScheduledView>>();

            try
            {
                // A missing date falls back to today, so a call that gives neither date asks only
                // for today's entries.
                string _dateStart = dateStart.HasValue ? string.Format("{0:yyyy-MM-dd}", dateStart) :
                    string.Format("{0:yyyy-MM-dd}", DateTime.Now);
                string _dateEnd = dateEnd.HasValue ? string.Format("{0:yyyy-MM-dd}", dateEnd) :
                    string.Format("{0:yyyy-MM-dd}", DateTime.Now);

                // EStatusScheduled.All sends no status parameter; any other value is sent as its
                // integer.
                string _statusScheduled = statusScheduled == EStatusScheduled.All ? "" : string.Format("&statusScheduled={0}", (int)statusScheduled);

                // Guid.Empty omits the salesman parameter entirely.
                string _applicationUserIdSalesman = applicationUserIdSalesman == Guid.Empty ? "" :
                    string.Format("&applicationUserIdSalesman={0}", applicationUserIdSalesman);

                // Example: page 2 with every other default gives
                // {Scheduled}?records=100&page=2&order=DateScheduled&direction=ASC&filter=&dateStart=D&dateEnd=D,
                // where D is today's yyyy-MM-dd. The two optional parts are empty strings.
                string uriActionString = string.Format("{0}?records={1}&page={2}&order={3}&direction={4}&filter={5}&dateStart={6}&dateEnd={7}{8}{9}",
                    EndPoint.Scheduled, records, page, order, direction, filter, _dateStart, _dateEnd, _statusScheduled, _applicationUserIdSalesman);

                var response = await _httpClient.GetAsync(uriActionString);

                var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewPaging<List<Model.Commercial.Resume.ScheduledView>>>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode)
                {
                    // On success the server's paging object replaces the local one as a whole.
                    rs = responseObj;
                }
                else
                {
                    rs.Errors = new List<String>()
                    {
                        "Erro ao tentar listar a agenda",
                        "Tente novamente mais tarde"
                    };
                }
            }
            catch (Exception ex)
            {
                rs.Errors = new List<String>()
                {
                    "Erro ao tentar listar a agenda",
                    ex.Message
                };
            }
            return rs;
        }

        public async Task<Model.Global.Resume.SyncView<List<Model.Commercial.Resume.ScheduledView>>> GetByClientId(Guid clientId)
        {
            Model.Global.Resume.SyncView<List<Model.Commercial.Resume.ScheduledView>> rs = new Model.Global.Resume.SyncView<List<Model.Commercial.Resume.ScheduledView>>();

            try
            {
                string uriActionString = string.Format("{0}/bo/client?clientid={1}", EndPoint.Scheduled, clientId);

                var response = await _httpClient.GetAsync(uriActionString);

                var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Model.Global.Resume.SyncView<List<Model.Commercial.Resume.ScheduledView>>>(response.Content.ReadAsStringAsync().Result);

                // The parsed body is kept even on a failed status. Any Data the server returned
                // survives, while its Errors are replaced by the fixed messages.
                rs = responseObj;
                if (!response.IsSuccessStatusCode)
                {
                    rs.Errors = new List<String>()
                    {
                        "Erro ao tentar listar a agenda",
                        "Tente novamente mais tarde"
                    };
                }
            }
            catch (Exception ex)
            {
                rs.Errors = new List<String>()
                {
                    "Erro ao tentar listar a agenda",
                    ex.Message
                };
            }
            return rs;
        }
    }
}
