/*
 * Pulls fiscal NCM records and their per-state rows from the web API into local repositories.
 * GetTributeNCM stores each NCM record with AddOrUpdate and then awaits GetTributeNCMState, so one
 * call syncs both tables in that order. Both URIs are the endpoint with
 * Session.Dashboard.LastSyncSincWeb appended.
 */
using _belleno.Common;
using _belleno.Repository;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace _belleno.Service
{
    public partial class ServiceTributeNCMAndStateApi
    {
        public async Task<bool> GetTributeNCM()
        {
            string uriActionString = EndPoint.TributeNCMOnline +
                Session.Dashboard.LastSyncSincWeb;

            try
            {
                var response = await _httpClient.GetAsync(uriActionString);

                if (response.IsSuccessStatusCode)
                {
                    var responseObj = JsonConvert.DeserializeObject<Model.Global.Resume.SyncView<System.Collections.Generic.IEnumerable<Model.Fiscal.TributeNCM>>>(response.Content.ReadAsStringAsync().Result);

                    // A success whose Data is null ends the sync with false and skips the state
                    // rows.
                    if (responseObj.Data == null)
                        return false;

                    // An empty list skips the repository but still goes on to the state rows.
                    if (responseObj.Data.Any())
                    {
                        var _repositoryTributeNCM = new RepositoryTributeNCM();
                        foreach (var _tributeNCM in responseObj.Data)
                        {
                            _repositoryTributeNCM.AddOrUpdate(_tributeNCM, true);
                        }
                    }

                    // The state sync's boolean is not checked, so this method returns true once
                    // the NCM rows are stored, whatever happens to the state rows.
                    await GetTributeNCMState();
                }
                else
                {
                    // On a failed status the raw body is logged with the URI.
                    _repositoryLogApp.Add(response.Content.ReadAsStringAsync().Result.ToString(), uriActionString);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // ExceptionLog is async void and not awaited. With showMessageError false it runs
                // to completion synchronously, setting Session.StatusSync.ErrorApi and writing the
                // log.
                ExceptionLog(ex, false, uriActionString);
                return false;
            }

            return true;
        }

        public async Task<bool> GetTributeNCMState()
        {
            string uriActionString = EndPoint.TributeNCMOStateOnline +
                Session.Dashboard.LastSyncSincWeb;

            try
            {
                var response = await _httpClient.GetAsync(uriActionString);

                if (response.IsSuccessStatusCode)
                {
                    var responseObj = JsonConvert.DeserializeObject<Model.Global.Resume.SyncView<System.Collections.Generic.IEnumerable<Model.Fiscal.TributeNCMState>>>(response.Content.ReadAsStringAsync().Result);

                    if (responseObj.Data == null)
                        return false;

                    if (responseObj.Data.Any())
                    {
                        var _repositoryTributeNCMState = new RepositoryTributeNCMState();
                        foreach (var _tributeNCMState in responseObj.Data)
                        {
                            _repositoryTributeNCMState.AddOrUpdate(_tributeNCMState, true);
                        }
                    }
                }
                else
                {
                    _repositoryLogApp.Add(response.Content.ReadAsStringAsync().Result.ToString(), uriActionString);
                }
            }
            catch (Exception ex)
            {
                ExceptionLog(ex, false, uriActionString);
            }
            // Only a null Data on success yields false; failed statuses and exceptions are logged
            // but still return true.
            return true;
        }
    }
}
