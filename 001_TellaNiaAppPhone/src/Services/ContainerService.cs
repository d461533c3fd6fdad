/*
 * Reads, searches, creates and updates containers through a REST API. Every method follows the
 * same sequence: load the stored configuration, point the shared Options at its AppLink, rebuild
 * the client, send a request with the ApiKey, TenantId and Token headers, and return the payload
 * when the response succeeds. A failed response has its body parsed into Error, which is kept on
 * the instance and thrown inside a ServiceException. That throw, and any other failure, is caught
 * by the method itself, written to LogDataStore and rethrown to the caller.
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
    public class ContainerService : BaseService, IContainerService<Container>
    {
        /// <summary>
        /// Looked up through DependencyService on every read rather than held in a field.
        /// </summary>
        private IConfigurationDataStore<Configuration> ConfigurationDataStore { get => DependencyService.Get<IConfigurationDataStore<Configuration>>(); }

        public ContainerService() : base() { }

        public async Task<Container> GetContainerAsync(int id, bool forceRefresh = false)
        {
            RestResponse<Container> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                // BaseUrl is set before CreateClient, which is handed Options, so each call uses
                // the AppLink it just loaded. new Uri throws when AppLink is null or not an
                // absolute URI, and the catch below logs that exception.
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/container/get", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                // TenantID is turned into text with ToString because header values are strings.
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                // The id travels in the query string, so GetContainerAsync(42) requests
                // app/2.0/container/get?ContainerId=42.
                request.AddParameter("ContainerId", id, ParameterType.QueryString);

                response = await Client.ExecuteGetAsync<Container>(request);
                
                // IsSuccessful is false both for a non-success status and for a request that did
                // not complete, so either case reaches the error parsing below.
                if (response.IsSuccessful)
                    return response.Data;

                // The body is read as Error JSON and stored on the instance, where the last
                // failure stays visible. Text that is not JSON makes the deserializer throw
                // instead, and that exception takes the same logging path.
                Error = JsonConvert.DeserializeObject<Error>(response.Content);
                throw new ServiceException(Error);
            }
            catch (Exception e)
            {
                // This also catches the ServiceException thrown just above, so every failure is
                // logged here before the caller sees it. If AddLogAsync itself throws, that
                // exception propagates in place of the original.
                Log log = new Log(e);

                await LogDataStore.AddLogAsync(log);
                throw e;
            }
        }

        public async Task<IEnumerable<Container>> SearchContainerAsync(string text, bool forceRefresh = false)
        {
            RestResponse<List<Container>> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/container/search", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                request.AddParameter("SearchText", text, ParameterType.QueryString);

                response = await Client.ExecuteGetAsync<List<Container>>(request);
                
                if (response.IsSuccessful)
                    return response.Data;

                Error = JsonConvert.DeserializeObject<Error>(response.Content);
                throw new ServiceException(Error);
            }
            catch (Exception e)
            {
                Log log = new Log(e);

                await LogDataStore.AddLogAsync(log);
                throw e;
            }
        }

        public async Task<bool> PutContainerAsync(Container container)
        {
            RestResponse<Container> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/container/put", Method.Put);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                // The container is sent as the JSON body. The typed reply is only checked for
                // success and its Data is not returned, so callers get either true or an
                // exception.
                request.AddJsonBody(container);

                response = await Client.ExecutePutAsync<Container>(request);
                
                if (response.IsSuccessful)
                    return await Task.FromResult(true);

                Error = JsonConvert.DeserializeObject<Error>(response.Content);
                throw new ServiceException(Error);
            }
            catch (Exception e)
            {
                Log log = new Log(e);

                await LogDataStore.AddLogAsync(log);
                throw e;
            }
        }

        public async Task<bool> PostContainerAsync(Container container)
        {
            RestResponse<Container> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/container/post", Method.Post);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                // Body and result handling match PutContainerAsync; only the path and the HTTP
                // verb differ.
                request.AddJsonBody(container);

                response = await Client.ExecutePostAsync<Container>(request);
                if (response.IsSuccessful)
                    return await Task.FromResult(true);

                Error = JsonConvert.DeserializeObject<Error>(response.Content);
                throw new ServiceException(Error);
            }
            catch (Exception e)
            {
                Log log = new Log(e);

                await LogDataStore.AddLogAsync(log);
                throw e;
            }
        }
    }
}
