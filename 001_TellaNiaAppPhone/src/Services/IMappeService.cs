using TellaNia.App.Phone.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Services
{
    /// <summary>
    /// Contract for folders (Mappe). A search is scoped to the children of parentId. Put saves
    /// changes to an existing Mappe and Post saves a new one, and both return only a bool.
    /// </summary>
    public interface IMappeService<T>
    {
        /// <summary>
        /// Gets the Mappe Async.
        /// </summary>
        /// <param name="mappeId"><see cref="int"/>Id used when gatting the Mappe record.</param>
        /// <returns><see cref="Task"/>.</returns>
        Task<T> GetMappeAsync(int mappeId, bool forceRefresh = false);

        /// <summary>
        /// Search Mappe.
        /// </summary>
        /// <returns><see cref="Task"/>IEnumerable&lt;T&gt;.</returns>
        Task<IEnumerable<T>> SearchMappeAsync(string text, int parentId, bool forceRefresh = false);

        /// <summary>
        /// Saves changes to a <see cref="Mappe"/>.
        /// </summary>
        /// <param name="mappe"><see cref="Mappe"/>.</param>
        /// <returns>The result produced by the ICrudService</returns>
        Task<bool> PutMappeAsync(Mappe mappe);

        /// <summary>
        /// Saves a new <see cref="Mappe"/>.
        /// </summary>
        /// <param name="mappe"><see cref="Mappe"/>.</param>
        /// <returns>The result produced by the ICrudService</returns>
        Task<bool> PostMappeAsync(Mappe mappe);

        /// <summary>
        /// Get Error
        /// </summary>
        Error GetError();
    }
}
