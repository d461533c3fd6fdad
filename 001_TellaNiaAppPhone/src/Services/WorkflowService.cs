/*
 * Queries a remote REST API for workflows and their lookup lists of types, descriptions, groups
 * and states, fetches a single workflow, and posts workflow actions. Every method follows the same
 * path. It reads the stored configuration, points the inherited Options at its AppLink, builds a
 * fresh client, adds the ApiKey, TenantId and Token headers, and then executes the request. A
 * successful response returns its deserialized Data. Otherwise the body is parsed into the
 * inherited Error and thrown as a ServiceException. Any exception, including that one, is logged
 * through LogDataStore before it is rethrown.
 */
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Exceptions;
using TellaNia.App.Phone.Models;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TellaNia.App.Phone.Services
{
    /// <summary>
    /// Options, Client and Error are inherited members that every method here writes. Error is
    /// assigned only on a failed response, so it holds the body of the most recent failure.
    /// </summary>
    public class WorkflowService : BaseService, IWorkflowService<Workflow>
    {
        /// <summary>
        /// Resolved from DependencyService on every access rather than cached, so each call looks
        /// up the registered implementation again.
        /// </summary>
        private IConfigurationDataStore<Configuration> ConfigurationDataStore
        {
            get
            {
                return DependencyService.Get<IConfigurationDataStore<Configuration>>();
            }
        }

        /// <summary>
        /// Supplies the user's current filter selections that SearchWorkflowsAsync turns into query
        /// parameters.
        /// </summary>
        private IWorkflowDataStore WorkflowDataStore
        {
            get
            {
                return DependencyService.Get<IWorkflowDataStore>();
            }
        }

        public async Task<IEnumerable<Workflow>> SearchWorkflowsAsync(bool forceRefresh = false)
        {
            RestResponse<List<Workflow>> response = null;

            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();
                // This must run before CreateClient so the new client targets this configuration's
                // AppLink. A malformed AppLink throws here, and the catch below logs and rethrows
                // it.
                Options.BaseUrl = new System.Uri(configuration.AppLink);

                // The description, group and state selections are objects whose Id is sent. The
                // locked and reminder values are passed as they are.
                var description = WorkflowDataStore.GetWorkflowDesc();

                var group = WorkflowDataStore.GetWorkflowGroup();
                var state = WorkflowDataStore.GetWorkflowState();
                var locked = WorkflowDataStore.GetWorkflowLocked();
                var reminder = WorkflowDataStore.GetWorkflowReminder();

                CreateClient(Options);

                var request = new RestRequest("app/2.0/workflow/search");
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                request.AddHeader("Token", configuration.Token);
                // ContainerId comes from the configuration and is always sent. In a GET request
                // RestSharp puts these parameters in the query string, encoded because of the true
                // argument.
                request.AddParameter("ContainerId", configuration.ContainerId, true);
                // A null selection means no filter, so the parameter is left out rather than sent
                // empty. For example, with only a group selected the query carries ContainerId,
                // WorkflowGroupId, WorkflowLocked and WorkflowReminder.
                if(description != null)
                    request.AddParameter("WorkflowDescriptionId", description.Id, true);
                if(group != null)
                    request.AddParameter("WorkflowGroupId", group.Id, true);
                if(state != null)
                    request.AddParameter("WorkflowStateId", state.Id, true);
                // Unlike the three selections above, these two are added on every call whatever
                // their value.
                request.AddParameter("WorkflowLocked", locked, true);
                request.AddParameter("WorkflowReminder", reminder, true);

               // The body is deserialized into Data, and IsSuccessful below decides between
               // returning it and raising an error.
               response = await Client.ExecuteGetAsync<List<Workflow>>(request);
                if (response.IsSuccessful)
                    return response.Data;
                else
                    Error = JsonConvert.DeserializeObject<Error>(response.Content);
                // This line is reached only on failure, because the success branch returns. If the
                // error body cannot be deserialized into Error, DeserializeObject throws instead,
                // and that exception is the one logged and rethrown.
                throw new ServiceException(Error);
            }
            catch (System.Exception e)
            {
                // The try covers the whole method, so configuration, URI, network and
                // ServiceException failures all pass through here. Each is written to the log once
                // and then propagated to the caller.
                await LogDataStore.AddLogAsync(new Log(e));
                throw e;
            }
        }

        /// <summary>
        /// Uses the same request sequence as the workflow search but adds no query parameters, so
        /// it returns the full list of workflow types.
        /// </summary>
        public async Task<IEnumerable<WorkflowTyp>> SearchWorkflowTypesAsync(bool forceRefresh = false)
        {
            RestResponse<List<WorkflowTyp>> response = null;

            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new System.Uri(configuration.AppLink);

                CreateClient(Options);

                var request = new RestRequest("app/2.0/workflow/type/search");
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                request.AddHeader("Token", configuration.Token);

                response = await Client.ExecuteGetAsync<List<WorkflowTyp>>(request);
                if (response.IsSuccessful)
                    return response.Data;
                else
                    Error = JsonConvert.DeserializeObject<Error>(response.Content);
                throw new ServiceException(Error);
            }
            catch (System.Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));
                throw e;
            }
        }

        /// <summary>
        /// Lists all workflow descriptions with no filter. Their Ids are what
        /// SearchWorkflowStateAsync expects as its id argument.
        /// </summary>
        public async Task<IEnumerable<WorkflowDesc>> SearchWorkflowDescAsync(bool forceRefresh = false)
        {
            RestResponse<List<WorkflowDesc>> response = null;

            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new System.Uri(configuration.AppLink);

                CreateClient(Options);

                var request = new RestRequest("app/2.0/workflow/description/search");
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                request.AddHeader("Token", configuration.Token);

                response = await Client.ExecuteGetAsync<List<WorkflowDesc>>(request);
                if (response.IsSuccessful)
                    return response.Data;
                else
                    Error = JsonConvert.DeserializeObject<Error>(response.Content);
                throw new ServiceException(Error);
            }
            catch (System.Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));
                throw e;
            }
        }

        /// <summary>
        /// Lists all workflow groups with no filter, following the same configure, build, execute
        /// and check sequence.
        /// </summary>
        public async Task<IEnumerable<WorkflowGroup>> SearchWorkflowGroupAsync(bool forceRefresh = false)
        {
            RestResponse<List<WorkflowGroup>> response = null;

            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new System.Uri(configuration.AppLink);

                CreateClient(Options);

                var request = new RestRequest("app/2.0/workflow/group/search");
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                request.AddHeader("Token", configuration.Token);

                response = await Client.ExecuteGetAsync<List<WorkflowGroup>>(request);
                if (response.IsSuccessful)
                    return response.Data;
                else
                    Error = JsonConvert.DeserializeObject<Error>(response.Content);
                throw new ServiceException(Error);
            }
            catch (System.Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));
                throw e;
            }
        }

        /// <summary>
        /// The id is sent as DescriptionId, so the states returned belong to one workflow
        /// description. For example, passing the Id of an item from SearchWorkflowDescAsync limits
        /// the list to that description's states.
        /// </summary>
        public async Task<IEnumerable<WorkflowState>> SearchWorkflowStateAsync(int id, bool forceRefresh = false)
        {
            RestResponse<List<WorkflowState>> response = null;

            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new System.Uri(configuration.AppLink);

                CreateClient(Options);

                var request = new RestRequest("app/2.0/workflow/state/search");
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                request.AddHeader("Token", configuration.Token);
                request.AddParameter("DescriptionId", id, true);

                response = await Client.ExecuteGetAsync<List<WorkflowState>>(request);
                if (response.IsSuccessful)
                    return response.Data;
                else
                    Error = JsonConvert.DeserializeObject<Error>(response.Content);
                throw new ServiceException(Error);
            }
            catch (System.Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));
                throw e;
            }
        }

        /// <summary>
        /// Fetches one workflow by its id, sent as the WorkflowId query parameter. The response
        /// body maps to a single Workflow rather than a list.
        /// </summary>
        public async Task<Workflow> GetWorkflowAsync(int workflowId, bool forceRefresh = false)
        {
            RestResponse<Workflow> response = null;

            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new System.Uri(configuration.AppLink);

                CreateClient(Options);

                var request = new RestRequest("app/2.0/workflow/get");
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                request.AddHeader("Token", configuration.Token);
                request.AddParameter("WorkflowId", workflowId, true);

                response = await Client.ExecuteGetAsync<Workflow>(request);
                if (response.IsSuccessful)
                    return response.Data;
                else
                    Error = JsonConvert.DeserializeObject<Error>(response.Content);
                throw new ServiceException(Error);
            }
            catch (System.Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));
                throw e;
            }
        }

        /// <summary>
        /// The only write operation here. The action is serialized as the JSON body of a POST, and
        /// the boolean returned is the server's deserialized reply.
        /// </summary>
        public async Task<bool> PostWorkflowActionAsync(Action action, bool forceRefresh = false)
        {
            RestResponse<bool> response = null;

            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new System.Uri(configuration.AppLink);

                CreateClient(Options);

                // Method.Post is given explicitly, unlike the other requests, because the body set
                // by AddJsonBody is sent with a POST.
                var request = new RestRequest("app/2.0/workflow/action/post", Method.Post);
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                request.AddHeader("Token", configuration.Token);
                request.AddJsonBody(action);
                
                response = await Client.ExecutePostAsync<bool>(request);
                if (response.IsSuccessful)
                    return response.Data;
                else
                    Error = JsonConvert.DeserializeObject<Error>(response.Content);
                // A non-success status never returns false here; it throws. The caller therefore
                // receives false only when the server answers successfully with false.
                throw new ServiceException(Error);
            }
            catch (System.Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));
                throw e;
            }
        }
    }
}
