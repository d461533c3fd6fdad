/*
 * Keeps the app settings as a single SQLite row with key 1 in BramedexApp.db in the documents
 * folder, and caches the last row read in Configuration. GetConfigurationAsync creates and stores
 * a default row on first use, AddConfigurationAsync inserts or updates it, and ContainsFilter
 * reads its folder and container IDs. The database work runs synchronously behind completed tasks,
 * and failures are written to the log store and rethrown.
 */
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Services;
using System;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Forms;

namespace TellaNia.App.Phone.Datastore
{
    public class ConfigurationDataStore : BaseDataStore, IConfigurationDataStore<Configuration>
    {
        /// <summary>
        /// Cache of the last row read or written; most methods overwrite it, and
        /// DeleteConfigurationAsync needs it to be set.
        /// </summary>
        public Configuration Configuration { get; set; }

        SQLiteConnection Connection { get; set; }

        public ConfigurationDataStore()
        {
            var file = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            var path = Path.Combine(file, "BramedexApp.db");

            Connection = new SQLiteConnection(path, true);

            Connection.CreateTable<Configuration>();
        }

        public async Task<bool> AddConfigurationAsync(Configuration configuration)
        {
            try
            {
                // Null keys are stored as empty strings, so readers of the row get empty text
                // instead of null for AppKey and ApiKey.
                if (configuration.AppKey == null)
                    configuration.AppKey = "";

                if (configuration.ApiKey == null)
                    configuration.ApiKey = "";

                // Whether row 1 exists decides between insert and update; Update matches by the
                // passed object's primary key, so that object must carry key 1 to change the
                // stored row.
                Configuration = Connection.Find<Configuration>(1);

                if (Configuration == null)
                {
                    Connection.Insert(configuration);
                }
                else
                {
                    Connection.Update(configuration);
                }

                // Rereads row 1, so the cache holds what is stored rather than the caller's
                // object.
                Configuration = Connection.Find<Configuration>(1);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                // If writing the log entry itself fails, that exception leaves this method in
                // place of e.
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<bool> UpdateConfigurationAsync(Configuration configuration)
        {
            try
            {
                Configuration = configuration;

                Connection.Update(configuration);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<bool> DeleteConfigurationAsync()
        {
            try
            {
                // Uses the cached row's Id, so a Get or Add must have run first; with no cache,
                // the NullReferenceException is logged and rethrown.
                Connection.Delete<Configuration>(Configuration.Id);

                Configuration = null;

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<Configuration> GetConfigurationAsync()
        {
            try
            {
                Configuration = Connection.Find<Configuration>(1);

                if(Configuration == null)
                {
                    // First run: empty strings and zero IDs, so ContainsFilter reports no filter
                    // for the new row.
                    Configuration = new Configuration();

                    Configuration.AppLink = "";

                    Configuration.AppKey = "";

                    Configuration.ApiKey = "";

                    Configuration.TenantID = 0;

                    Configuration.PinNecessary = false;                    

                    Configuration.Token = "";

                    Configuration.MappeId = 0;

                    Configuration.MappeText = "";

                    Configuration.ContainerId = 0;

                    Configuration.ContainerText = "";

                    // This also replaces the cached Configuration with the row read back, and that
                    // row is what the method returns.
                    await AddConfigurationAsync(Configuration);
                }

                return await Task.FromResult(Configuration);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public bool ContainsFilter()
        {
            try
            {
                Configuration = Connection.Find<Configuration>(1);

                if(Configuration == null)
                    return false;

                // A filter counts as set when either ID is positive; for example, ContainerId 0
                // and MappeId 3 give true, while a missing row or any exception gives false.
                if (Configuration.ContainerId > 0 || Configuration.MappeId > 0)
                    return true;

                return false;
            }
            catch(Exception)
            {
                return false;
            }
        }
    }
}
