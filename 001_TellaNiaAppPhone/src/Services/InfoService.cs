/*
 * Fetches the Info model for the current session from app/2.0/info/get. The request carries
 * ApiKey, TenantId and Token headers read from the stored configuration, so it depends on a token
 * saved by an earlier login. A non-success answer becomes a ServiceException built from the error
 * body, and every exception is logged and rethrown.
 */
using System;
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
    public class InfoService : BaseService, IInfoService<Info>
    {
        private IConfigurationDataStore<Configuration> ConfigurationDataStore => DependencyService.Get<IConfigurationDataStore<Configuration>>();

        public async Task<Info> GetInfoAsync(bool forceRefresh = false)
        {
            RestResponse<Info> response = null;
            try
            {
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();

                // BaseUrl and the client are reset on each call from the configuration's AppLink,
                // so a changed link applies at once.
                this.Options.BaseUrl = new Uri(configuration.AppLink);
                this.CreateClient(this.Options);

                var request = new RestRequest(String.Format("app/2.0/info/get"), Method.Get);
                request.AddHeader("ApiKey", configuration.ApiKey);
                request.AddHeader("TenantId", configuration.TenantID.ToString());
                request.AddHeader("Token", configuration.Token);

                response = await this.Client.ExecuteGetAsync<Info>(request);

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
    }
}
