/*
 * Contract for stored pages by integer ID, plus listing the pages that belong to one document.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Datastore
{
    public interface IPageDataStore<T>
    {
        Task<bool> AddPageAsync(T page);

        Task<bool> UpdatePageAsync(T page);

        Task<bool> DeletePageAsync(int id);

        Task<T> GetPageAsync(int id);

        Task<List<T>> GetPagesAsync(int documentId, bool forceRefresh = false);
    }
}
