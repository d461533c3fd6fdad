/*
 * Fetches lists of Event records for one container over a Von–Bis range from three search
 * endpoints: reminder, event and deadline. The three methods are the same apart from the request
 * path. Each one loads the stored configuration, points the shared Options at AppLink, rebuilds
 * the client, and sends the ApiKey, TenantId and Token headers. A successful reply returns the
 * deserialized list. Any failure is parsed into Error, thrown as ServiceException, logged through
 * LogDataStore in the method's own catch and rethrown.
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
    public class EventService : BaseService, IEventService<Event>
    {
        /// <summary>
        /// Looked up through DependencyService on every read rather than stored.
        /// </summary>
        private IConfigurationDataStore<Configuration> ConfigurationDataStore { get => DependencyService.Get<IConfigurationDataStore<Configuration>>(); }

        public EventService() : base() { }

        public async Task<IEnumerable<Event>> SearchWiedervorlagenAsync(int containerId, string von, string bis, bool forceRefresh = false)
        {
            RestResponse<List<Event>> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                // BaseUrl is set before CreateClient so that the client is built for the AppLink
                // just loaded. A null or non-absolute AppLink throws here and is logged below.
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                // This path is the only thing that separates this method from the two below.
                var request = new RestRequest("app/2.0/reminder/search", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                // The container id comes from the argument, not from the configuration. For
                // example, containerId 3 adds ContainerId=3 to the query, and Von and Bis are
                // forwarded unformatted.
                request.AddParameter("ContainerId", containerId, ParameterType.QueryString);
                request.AddParameter("Von", von, ParameterType.QueryString);
                request.AddParameter("Bis", bis, ParameterType.QueryString);

                response = await Client.ExecuteGetAsync<List<Event>>(request);
                
                if (response.IsSuccessful)
                    return response.Data;

                // A body that is not valid JSON makes the deserializer throw here, and that
                // exception is logged and rethrown in place of a ServiceException.
                Error = JsonConvert.DeserializeObject<Error>(response.Content);
                throw new ServiceException(Error);
            }
            catch (Exception e)
            {
                // This also catches the ServiceException thrown just above, so every failure is
                // logged here. If AddLogAsync throws, that exception replaces the original.
                Log log = new Log(e);

                await LogDataStore.AddLogAsync(log);
                throw e;
            }
        }

        public async Task<IEnumerable<Event>> SearchEventsAsync(int containerId, string von, string bis, bool forceRefresh = false)
        {
            RestResponse<List<Event>> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                // The query is the same as the reminder search; only the endpoint path differs.
                var request = new RestRequest("app/2.0/event/search", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                request.AddParameter("ContainerId", containerId, ParameterType.QueryString);
                request.AddParameter("Von", von, ParameterType.QueryString);
                request.AddParameter("Bis", bis, ParameterType.QueryString);

                response = await Client.ExecuteGetAsync<List<Event>>(request);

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

        public async Task<IEnumerable<Event>> SearchDeadlinesAsync(int containerId, string von, string bis, bool forceRefresh = false)
        {
            RestResponse<List<Event>> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                // The same query again, sent to the deadline endpoint.
                var request = new RestRequest("app/2.0/deadline/search", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                request.AddParameter("ContainerId", containerId, ParameterType.QueryString);
                request.AddParameter("Von", von, ParameterType.QueryString);
                request.AddParameter("Bis", bis, ParameterType.QueryString);

                response = await Client.ExecuteGetAsync<List<Event>>(request);
                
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
    }
}
