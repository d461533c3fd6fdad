/*
 * Shared base for the REST services: the constructor configures Options, CreateClient builds
 * Client from them with Newtonsoft JSON serialization, and CheckNetworkAccess reports whether the
 * device has Internet access, alerting the user when it does not.
 */
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Models;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using System.Net.Security;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using TellaNia.App.Phone.Resources;

namespace TellaNia.App.Phone.Services
{
    public class BaseService
    {
        protected RestClientOptions Options { get; set; } = new RestClientOptions();
        public Error Error { get; set; }

        protected ILogDataStore<Log> LogDataStore => DependencyService.Get<ILogDataStore<Log>>();
        protected RestClient Client { get; set; }

        public BaseService()
        {
            // Accepts the server certificate only when there are no SSL policy errors, so a
            // self-signed or mismatched certificate fails the request.
            Options.RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            Options.ThrowOnAnyError = false;
            Options.Encoding = Encoding.GetEncoding("iso-8859-1");
        }

        public Error GetError()
        {
            return Error;
        }

        public void CreateClient(RestClientOptions options)
        {
            // Built from the Options set up in the constructor, so Client stays null and unusable
            // until CreateClient has been called.
            Client = new RestClient(this.Options);
            Client.UseNewtonsoftJson();
        }

        public bool CheckNetworkAccess()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorNetworkAccess, AppResources.Ok);
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
