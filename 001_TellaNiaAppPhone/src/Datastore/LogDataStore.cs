/*
 * Stores Log rows in BramedexApp.db, with add, update and delete, and lookup by ID or of all
 * entries. Its constructor empties the table, so entries last only until the next LogDataStore is
 * created. Except in AddLogAsync, failures are passed to the log store resolved through
 * BaseDataStore and then rethrown.
 */
using TellaNia.App.Phone.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;

namespace TellaNia.App.Phone.Datastore
{
    public class LogDataStore : BaseDataStore, ILogDataStore<Log>
    {
        SQLiteConnection Connection { get; set; }

        public LogDataStore()
        {
            var file = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            var path = Path.Combine(file, "BramedexApp.db");

            Connection = new SQLiteConnection(path, true);

            // Dropping before creating clears every earlier entry and rebuilds the table from the
            // current Log columns.
            Connection.DropTable<Log>();

            Connection.CreateTable<Log>();
        }

        public async Task<bool> AddLogAsync(Log log)
        {
            try
            {
                // Insert fills in the auto-increment Id of the passed log.
                Connection.Insert(log);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                // A failure here is not logged through this same store again, so a lasting
                // database fault ends in one exception for the caller.
                throw e;
            }
        }

        public async Task<bool> UpdateLogAsync(Log log)
        {
            try
            {
                Connection.Update(log);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                // LogDataStore here is the inherited property resolved through DependencyService,
                // not this class's name.
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<bool> DeleteLogAsync(int id)
        {
            try
            {
                Connection.Delete<Log>(id);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<List<Log>> GetLogAsync(bool forceRefresh)
        {
            try
            {
                // Returns every stored entry.
                return await Task.FromResult(Connection.Query<Log>("select * from Log"));
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<Log> GetLogAsync(int id)
        {
            try
            {
                // Find returns null when no entry has this ID.
                return await Task.FromResult(Connection.Find<Log>(id));
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }
    }
}
