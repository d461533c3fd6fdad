/*
 * Contract for the log store: add, update and delete entries, and load one entry by ID or all of
 * them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Datastore
{
    public interface ILogDataStore<T>
    {
        Task<bool> AddLogAsync(T log);

        Task<bool> UpdateLogAsync(T log);

        Task<bool> DeleteLogAsync(int id);

        Task<T> GetLogAsync(int id);

        Task<List<T>> GetLogAsync(bool forceRefresh = false);
    }
}
