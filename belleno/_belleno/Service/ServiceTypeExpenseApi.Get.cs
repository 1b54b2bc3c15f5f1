/*
 * Fetches expense types with one GET. On a failed status the server's errors are joined by commas
 * and shown in an error alert. A failed status or an exception yields an empty list, while success
 * returns the parsed Data as it is.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace _belleno.Service
{
    public partial class ServiceTypeExpenseApi
    {
        public async Task<IEnumerable<Model.Financial.TypeExpense>> GetTypeExpense()
        {
            string uriActionString = EndPoint.TypeExpense ?? "";

            try
            {
                var response = await _httpClient.GetAsync(uriActionString);

                // The body is parsed before the status check, so a failure still needs a JSON body
                // with Errors for the alert.
                var responseObj = JsonConvert.DeserializeObject<Model.Global.Resume.SyncView<IEnumerable<Model.Financial.TypeExpense>>>(response.Content.ReadAsStringAsync().Result);

                if (response.IsSuccessStatusCode)
                {
                    return responseObj.Data;
                }
                else
                {
                    await _messages.Show(string.Join(",", responseObj.Errors.ToArray()) ?? "",
                        true, ETypeAlert.Error, 1, true, false);
                    return new List<Model.Financial.TypeExpense>();
                }
            }
            catch (Exception)
            {
                return new List<Model.Financial.TypeExpense>();
            }
        }
    }
}
