/*
 * Reads, searches, updates and creates Mappe records through four endpoints under app/2.0/mappe.
 * Every method follows the same sequence: load the stored configuration, point the inherited
 * options at its AppLink and recreate the client, attach ApiKey, TenantId and Token headers, send
 * the request, then return the result or throw a ServiceException built from the error body. Any
 * exception, including that one, is logged through the inherited log store and rethrown, so Put
 * and Post never report failure by returning false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Exceptions;
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Models;
using RestSharp;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace TellaNia.App.Phone.Services
{
    public class MappeService : BaseService, IMappeService<Mappe>
    {
        private IConfigurationDataStore<Configuration> ConfigurationDataStore => DependencyService.Get<IConfigurationDataStore<Configuration>>();

        /// <summary>
        /// Sends MappeId as a request parameter; on a GET, RestSharp places such parameters in the
        /// query string.
        /// </summary>
        public async Task<Mappe> GetMappeAsync(int mappeId, bool forceRefresh = false)
        {
            RestResponse<Mappe> response = null;
            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();

                this.Options.BaseUrl = new Uri(configuration.AppLink);
                this.CreateClient(this.Options);

                var request = new RestRequest(String.Format("app/2.0/mappe/get"), Method.Get);
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                // The token is the one stored by the last successful login; after a 205 login
                // answer it is an empty string and is sent as such.
                request.AddHeader("Token", configuration.Token);
                request.AddParameter("MappeId", mappeId);

                response = await this.Client.ExecuteGetAsync<Mappe>(request);

                if (response.IsSuccessful)
                    return response.Data;
                this.Error = JsonConvert.DeserializeObject<Models.Error>(response.Content);
                throw new ServiceException(this.Error);
            }
            catch (Exception e)
            {
                await this.LogDataStore.AddLogAsync(new Models.Log(exception: e));
                throw e;
            }
        }

        /// <summary>
        /// Searches with SearchText and ParentId as query parameters and returns the deserialized
        /// list as it came from the server.
        /// </summary>
        public async Task<IEnumerable<Mappe>> SearchMappeAsync(string text, int parentId, bool forceRefresh = false)
        {
            RestResponse<List<Mappe>> response = null;
            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();

                this.Options.BaseUrl = new Uri(configuration.AppLink);
                this.CreateClient(this.Options);

                var request = new RestRequest(String.Format("app/2.0/mappe/search"), Method.Get);
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                request.AddHeader("Token", configuration.Token);

                request.AddParameter("SearchText", text);
                request.AddParameter("ParentId", parentId);

                response = await this.Client.ExecuteGetAsync<List<Mappe>>(request);

                if (response.IsSuccessful)
                    return response.Data;
                this.Error = JsonConvert.DeserializeObject<Models.Error>(response.Content);
                throw new ServiceException(this.Error);
            }
            catch (Exception e)
            {
                await this.LogDataStore.AddLogAsync(new Models.Log(exception: e));
                throw e;
            }
        }

        /// <summary>
        /// Sends the Mappe as a JSON body with PUT. The Mappe in the response is not read; the
        /// method returns true on success and otherwise throws.
        /// </summary>
        public async Task<bool> PutMappeAsync(Mappe mappe)
        {
            RestResponse<Mappe> response = null;
            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();

                this.Options.BaseUrl = new Uri(configuration.AppLink);
                this.CreateClient(this.Options);

                var request = new RestRequest(String.Format("app/2.0/mappe/put"), Method.Put);
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                request.AddHeader("Token", configuration.Token);
                request.AddJsonBody(mappe);

                response = await this.Client.ExecutePutAsync<Mappe>(request);

                // Task.FromResult(true) is awaited at once, so this is the same as returning true.
                if (response.IsSuccessful)
                    return await Task.FromResult(true);
                this.Error = JsonConvert.DeserializeObject<Models.Error>(response.Content);
                throw new ServiceException(this.Error);
            }
            catch (Exception e)
            {
                await this.LogDataStore.AddLogAsync(new Models.Log(exception: e));
                throw e;
            }
        }

        /// <summary>
        /// Same steps as PutMappeAsync but with POST to app/2.0/mappe/post; again the only outcomes
        /// are true or an exception.
        /// </summary>
        public async Task<bool> PostMappeAsync(Mappe mappe)
        {
            RestResponse<Mappe> response = null;
            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();

                this.Options.BaseUrl = new Uri(configuration.AppLink);
                this.CreateClient(this.Options);

                var request = new RestRequest(String.Format("app/2.0/mappe/post"), Method.Post);
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                request.AddHeader("Token", configuration.Token);
                request.AddJsonBody(mappe);

                response = await this.Client.ExecutePostAsync<Mappe>(request);

                if (response.IsSuccessful)
                    return await Task.FromResult(true);
                this.Error = JsonConvert.DeserializeObject<Models.Error>(response.Content);
                throw new ServiceException(this.Error);
            }
            catch (Exception e)
            {
                await this.LogDataStore.AddLogAsync(new Models.Log(exception: e));
                throw e;
            }
        }
    }
}
