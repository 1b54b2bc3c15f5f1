/*
 * Creates or updates an NCM record and its per-state rows on the web API. The record is flattened
 * into an anonymous object, serialized to JSON and sent by POST when New is set, or by PUT
 * otherwise. The method hands back the object it was given, and that object's Errors list tells
 * the caller whether the call worked.
 */
using _belleno.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace _belleno.Service
{
    public partial class ServiceTributeNCMAndStateApi
    {
        public async Task<Model.Fiscal.TributeNCM> PutPostTributeNCM(Model.Fiscal.TributeNCM obj)
        {
            try
            {
                // Errors are cleared first so messages from an earlier attempt do not linger after
                // a successful retry; the list must already exist.
                obj.Errors.Clear();
                var uriActionString = EndPoint.TributeNCMOnline + "/bo";

                // Only the listed fields are sent. Each state row is reduced to CodeState and
                // AliquotICMS, and TributeNCMState must be non-null for the Select to run.
                var _tributeNCMRS = new
                {
                    CompanyId = obj.CompanyId,
                    CreatedAt = obj.CreatedAt,
                    TributeNCMId = obj.TributeNCMId,
                    NCM = obj.NCM,
                    Description = obj.Description,
                    CSTICMS = obj.CSTICMS,
                    CSTPISCOFINS = obj.CSTPISCOFINS,
                    AliquotPIS = obj.AliquotPIS,
                    AliquotCofins = obj.AliquotCofins,
                    modBCST = obj.modBCST,
                    pCredSN = obj.pCredSN,
                    pDif = obj.pDif,
                    pICMSST = obj.pICMSST,
                    pMVAST = obj.pMVAST,
                    pRedBC = obj.pRedBC,
                    pRedBCST = obj.pRedBCST,
                    vICMSOp = obj.vICMSOp,
                    CSTIPI = obj.CSTIPI,
                    IPIcEnq = obj.IPIcEnq,
                    modBC = obj.modBC,
                    ExtIPI = obj.ExtIPI,
                    TributeNCMState = obj.TributeNCMState.Select(_t => new
                    {
                        CodeState = _t.CodeState,
                        AliquotICMS = _t.AliquotICMS
                    })
                };

                var jsonContent = ExtensionsMethods.JsonSerialize(_tributeNCMRS);

                var stringContent = new StringContent(jsonContent, System.Text.Encoding.UTF8, "application/json");
                HttpResponseMessage response;

                if (obj.New)
                    response = await _httpClient.PostAsync(uriActionString, stringContent);
                else
                    response = await _httpClient.PutAsync(uriActionString, stringContent);

                var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<Model.Global.Resume.SyncViewResponse>(response.Content.ReadAsStringAsync().Result.ToString());

                // Success is read from the body's Success flag, not the HTTP status.
                if (responseObj.Success)
                {
                    return obj;
                }
                // Rejected calls are logged with the server's errors, and those errors become
                // obj.Errors.
                _repositoryLogApp.Add(responseObj.Errors, uriActionString);
                obj.Errors = responseObj.Errors.ToList();
                return obj;
            }
            catch (Exception)
            {
                // Any exception marks the sync status as failed and replaces Errors with a fixed
                // connection message; the exception text itself is dropped.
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
