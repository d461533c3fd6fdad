/*
 * Works with the document endpoints of the REST API: single documents, their file and thumbnail
 * bytes, searches that return a Node, uploads of page files, and the Stempel list. Each method
 * loads the stored configuration, sets the shared Options base URL from AppLink, rebuilds the
 * client, and adds the ApiKey, TenantId and Token headers before its own parameters. Success
 * returns the deserialized payload, raw bytes or true. A failure is parsed into the instance's
 * Error, thrown as ServiceException, then caught in the same method, logged through LogDataStore
 * and rethrown.
 */
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Exceptions;
using TellaNia.App.Phone.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TellaNia.App.Phone.Services
{
    public class DocumentService : BaseService, IDocumentService<Dokument>
    {
        /// <summary>
        /// Resolved through DependencyService each time it is read.
        /// </summary>
        private IConfigurationDataStore<Configuration> ConfigurationDataStore { get => DependencyService.Get<IConfigurationDataStore<Configuration>>(); }

        public DocumentService() : base() { }

        public async Task<Dokument> GetDocumentAsync(int id, bool forceRefresh = false)
        {
            RestResponse<Dokument> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                // Options is shared by every method of this instance. Setting BaseUrl before
                // CreateClient keeps each call on the AppLink it just loaded; a null or
                // non-absolute AppLink makes new Uri throw into the catch.
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/document/get", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                // GetDocumentAsync(7) requests app/2.0/document/get?DocumentId=7 and returns the
                // Dokument deserialized from the body.
                request.AddParameter("DocumentId", id, ParameterType.QueryString);

                response = await Client.ExecuteGetAsync<Dokument>(request);
                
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

        /// <summary>
        /// Downloads the file bytes of one document. As in the other calls, a failed request
        /// becomes a ServiceException with the server's error.
        /// </summary>
        public async Task<byte[]> GetDocumentFileAsync(int id, bool forceRefresh = false)
        {
            RestResponse response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/document/file/get", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                request.AddParameter("DocumentId", id, ParameterType.QueryString);
                // Original is fixed to false here; no argument of this method changes it.
                request.AddParameter("Original", false, ParameterType.QueryString);

                response = await Client.ExecuteGetAsync(request);

                // RawBytes is taken from the untyped response with no deserialization step, so
                // binary content is returned byte for byte.
                if (response.IsSuccessful)
                    return response.RawBytes;

                // On failure the same response is read as text and parsed as Error JSON, unlike
                // the success path, which uses the bytes.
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

        public async Task<Node> SearchDocumentAsync(string text, string von, string bis, bool datetoggle, bool groupdatetoggle, int offset, int count, bool forceRefresh = false)
        {
            RestResponse<Node> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/document/search", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                // The container and Mappe scope come from the stored configuration, not from the
                // arguments, so searching a different container means changing the configuration
                // first.
                request.AddParameter("ContainerId", config.ContainerId, ParameterType.QueryString);
                request.AddParameter("MappeId", config.MappeId, ParameterType.QueryString);
                request.AddParameter("SearchText", text, ParameterType.QueryString);
                // Von and Bis are forwarded exactly as the caller formatted them; no date parsing
                // or validation happens here.
                request.AddParameter("Von", von, ParameterType.QueryString);
                request.AddParameter("Bis", bis, ParameterType.QueryString);
                request.AddParameter("DateToggle", datetoggle, ParameterType.QueryString);
                request.AddParameter("GroupDateToggle", groupdatetoggle, ParameterType.QueryString);
                // Offset and Count are passed through unchanged; for example, offset 20 and count
                // 10 add Offset=20&Count=10 to the query.
                request.AddParameter("Offset", offset, ParameterType.QueryString);
                request.AddParameter("Count", count, ParameterType.QueryString);

                response = await Client.ExecuteGetAsync<Node>(request);
                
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

        /// <summary>
        /// This overload ignores the search fields and the configured scope. It sends only the
        /// given Mappe id to a separate endpoint and returns the Node from that reply.
        /// </summary>
        public async Task<Node> SearchDocumentAsync(int mappe, bool forceRefresh = false)
        {
            RestResponse<Node> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/document/mappe/get", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                request.AddParameter("MappeId", mappe, ParameterType.QueryString);

                response = await Client.ExecuteGetAsync<Node>(request);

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

        public async Task<bool> PutDocumentAsync(Dokument dokument, Archiv archiv)
        {
            RestResponse<Dokument> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/document/put", Method.Put);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                // The Archiv becomes the JSON body; from the Dokument, only its Pages are used.
                request.AddJsonBody(archiv);

                // Each page file is attached under its file name without the directory, so
                // /a/p1.jpg and /b/p1.jpg would both be named p1.jpg. A null Pages throws before
                // anything is sent and is logged by the catch, while an empty Pages sends only the
                // Archiv.
                foreach (var page in dokument.Pages)
                    request.AddFile(Path.GetFileName(page.Path), page.Path);

                // Only success is checked; the Dokument in the reply is not read.
                response = await Client.ExecutePutAsync<Dokument>(request);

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

        public async Task<List<Stempel>> GetDocumentStempelAsync(bool forceRefresh = false)
        {
            RestResponse<List<Stempel>> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/document/stempel/get", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                // No query parameters are sent; only the three headers go with this request.
                response = await Client.ExecuteGetAsync<List<Stempel>>(request);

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

        public async Task<bool> PutDocumentStempelAsync(List<Stempel> stamps)
        {
            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/document/stempel/put", Method.Put);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                // The whole list is sent as one JSON array body, so an empty list is sent as [].
                request.AddJsonBody(stamps);

                // The reply is typed as Dokument, but only IsSuccessful is read from it.
                var response = await Client.ExecutePutAsync<Dokument>(request);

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

        public async Task<byte[]> GetDocumentThumbnailAsync(int id, bool forceRefresh = false)
        {
            RestResponse<byte[]> response = null;

            try
            {
                var config = await ConfigurationDataStore.GetConfigurationAsync();
                Options.BaseUrl = new Uri(config.AppLink);
                CreateClient(Options);

                var request = new RestRequest("app/2.0/document/thumbnail/get", Method.Get);
                request.AddHeader("ApiKey", config.ApiKey);
                request.AddHeader("TenantId", config.TenantID.ToString());
                request.AddHeader("Token", config.Token);

                request.AddParameter("DocumentId", id, ParameterType.QueryString);

                // Unlike GetDocumentFileAsync, the bytes here come through the typed deserializer
                // into byte[] rather than from RawBytes.
                response = await Client.ExecuteGetAsync<byte[]>(request);
                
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
