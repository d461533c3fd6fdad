/*
 * Stores Page rows in BramedexApp.db by integer ID and lists the pages of one document by
 * DocumentId. Each method runs synchronously behind a completed task; all except GetPagesAsync log
 * failures through the log store before rethrowing them.
 */
using TellaNia.App.Phone.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Essentials;

namespace TellaNia.App.Phone.Datastore
{
    public class PageDataStore : BaseDataStore, IPageDataStore<Page>
    {
        SQLiteConnection Connection { get; set; }

        public PageDataStore()
        {
            var file = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            var path = Path.Combine(file, "BramedexApp.db");

            Connection = new SQLiteConnection(path, true);

            // Creates the Page table if it is absent; the table shares the database file with the
            // other stores.
            Connection.CreateTable<Page>();
        }

        public async Task<bool> AddPageAsync(Page page)
        {
            try {
                Connection.Insert(page);

                return await Task.FromResult(true);
            }
            catch (Exception e) {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<bool> UpdatePageAsync(Page page)
        {
            try
            {
                Connection.Update(page);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<bool> DeletePageAsync(int id)
        {
            try
            {
                // An ID with no row deletes nothing and still returns true.
                Connection.Delete<Page>(id);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<Page> GetPageAsync(int id)
        {
            try
            {
                // Find returns null when no page has this ID.
                return await Task.FromResult(Connection.Find<Page>(id));
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<List<Page>> GetPagesAsync(int documentId, bool forceRefresh = false)
        {
            // Builds the filter from the integer; for example, documentId 7 gives where DocumentId
            // = 7. There is no ORDER BY, so callers that need page order must sort by Number.
            return await Task.FromResult(Connection.Query<Page>("select * from Page where DocumentId = " + documentId));
        }
    }
}
