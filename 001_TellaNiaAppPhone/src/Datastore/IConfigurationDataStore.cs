/*
 * Contract for the single stored configuration: add, update, delete and load it, and tell whether
 * it holds a folder or container filter.
 */
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Datastore
{
    public interface IConfigurationDataStore<T>
    {
        Task<bool> AddConfigurationAsync(T configuration);

        Task<bool> UpdateConfigurationAsync(T configuration);

        Task<bool> DeleteConfigurationAsync();

        Task<T> GetConfigurationAsync();

        bool ContainsFilter();
    }
}
