/*
 * Creates or updates an expense type on the web API and returns the same object, with its Errors
 * filled on failure. Only TypeExpenseId, Name and Description are sent, and New chooses POST over
 * PUT on the same URI.
 */
using _belleno.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace _belleno.Service
{
    public partial class ServiceTypeExpenseApi
    {
        public async Task<Model.Financial.TypeExpense> PostPutTypeExpense(Model.Financial.TypeExpense obj)
        {
            try
            {
                // Cleared first so a success leaves no stale messages; Errors must already be a
                // list.
                obj.Errors.Clear();
                var uriActionString = EndPoint.TypeExpense + "/bo";

                var _pulseMax = new
                {
                    TypeExpenseId = obj.TypeExpenseId,
                    Name = obj.Name,
                    Description = obj.Description
                };

                var jsonContent = ExtensionsMethods.JsonSerialize(_pulseMax);

                var stringContent = new StringContent(jsonContent, System.Text.Encoding.UTF8, "application/json");
                HttpResponseMessage response;

                if (obj.New)
                    response = await _httpClient.PostAsync(uriActionString, stringContent);
                else
                    response = await _httpClient.PutAsync(uriActionString, stringContent);

                var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());

                // Success comes from the body's Success flag rather than the HTTP status.
                if (responseObj.Success)
                {
                    return obj;
                }
                // Rejections are logged with the server's errors before being copied to the
                // object.
                _repositoryLogApp.Add(responseObj.Errors, uriActionString);
                obj.Errors = responseObj.Errors.ToList();
                return obj;
            }
            catch (Exception)
            {
                // Exceptions mark the sync as failed and swap in a fixed connection message
                // without the exception text.
                Session.StatusSync.ErrorApi = true;

                var errors = new List<String>
                {
                        "Não foi possível cadastrar / atualizar",
                        "Verifique sua conexão com a internet e tente novamente"
                };

                obj.Errors = errors;
                return obj;
            }
        }
    }
}
