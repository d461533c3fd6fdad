/*
 * Fetches the History entries of one workflow from the REST API. It loads the stored
 * configuration, points the shared Options at AppLink, rebuilds the client, sends the ApiKey,
 * TenantId and Token headers with WorkflowId in the query, and returns the deserialized list. A
 * failure is parsed into Error, thrown as ServiceException, logged through LogDataStore and
 * rethrown.
 */
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Exceptions;
using TellaNia.App.Phone.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TellaNia.App.Phone.Services
{
    public class HistoryService : BaseService, IHistoryService<History>
    {
        private IConfigurationDataStore<Configuration> ConfigurationDataStore { get => DependencyService.Get<IConfigurationDataStore<Configuration>>(); }

        public HistoryService() : base() { }

        public async Task<IEnumerable<History>> SearchWorkflowHistoryAsync(int workflowId, bool forceRefresh = false)
        {
            RestResponse<List<History>> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/workflow/history/search", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                // For example, workflowId 15 produces
                // app/2.0/workflow/history/search?WorkflowId=15.
                request.AddParameter("WorkflowId", workflowId, ParameterType.QueryString);

                response = await Client.ExecuteGetAsync<List<History>>(request);

                if (response.IsSuccessful)
                    return response.Data;

                Error = JsonConvert.DeserializeObject<Error>(response.Content);
                throw new ServiceException(Error);
            }
            catch (Exception e)
            {
                // Reached by any exception thrown in the try, including the ServiceException above
                // and URI or configuration errors.
                Log log = new Log(e);

                await LogDataStore.AddLogAsync(log);
                throw e;
            }
        }
    }
}
