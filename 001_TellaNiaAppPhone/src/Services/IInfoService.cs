using TellaNia.App.Phone.Models;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Services
{
    /// <summary>
    /// Contract for fetching server info as T. When forceRefresh is true the caller asks for fresh
    /// data instead of any held copy. Errors come from GetError.
    /// </summary>
    public interface IInfoService<T>
    {
        /// <summary>
        /// Gets the Info Async.
        /// </summary>
        /// <returns><see cref="Task"/>.</returns>
        Task<T> GetInfoAsync(bool forceRefresh = false);

        /// <summary>
        /// Get Error
        /// </summary>
        Error GetError();
    }
}
