using TellaNia.App.Phone.Models;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Services
{
    /// <summary>
    /// Contract for fetching the current permissions as T. When forceRefresh is true the caller
    /// asks for fresh data. After a failure, GetError gives the details.
    /// </summary>
    public interface IPermissionService<T>
    {
        /// <summary>
        /// Gets the Permissions Async.
        /// </summary>
        /// <returns><see cref="Task"/>.</returns>
        Task<T> GetPermissionsAsync(bool forceRefresh = false);

        /// <summary>
        /// Get Error
        /// </summary>
        Error GetError();
    }
}
