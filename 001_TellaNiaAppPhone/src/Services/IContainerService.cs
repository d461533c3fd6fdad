using TellaNia.App.Phone.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Services
{
    /// <summary>
    /// Contract for loading, searching and saving containers. Reads are generic in T, but saves
    /// always take the concrete Container type. Failures are reported through GetError rather than
    /// by throwing, so callers should check it after a false or empty result.
    /// </summary>
    public interface IContainerService<T>
    {
        /// <summary>
        /// Gets the Container Async.
        /// </summary>
        /// <param name="id"><see cref="int"/>Id<see cref="id"/> used when gatting the Container record.</param>
        /// <returns><see cref="Task"/>.</returns>
        Task<T> GetContainerAsync(int id, bool forceRefresh = false);

        /// <summary>
        /// Search Container.
        /// </summary>
        /// <returns><see cref="Task"/>IEnumerable&lt;T&gt;.</returns>
        Task<IEnumerable<T>> SearchContainerAsync(string text, bool forceRefresh = false);

        /// <summary>
        /// Saves changes to a <see cref="Container"/>.
        /// </summary>
        /// <param name="container"><see cref="Container"/>.</param>
        /// <returns>The result produced by the ICrudService</returns>
        Task<bool> PutContainerAsync(Container container);

        /// <summary>
        /// Saves a new <see cref="Container"/>.
        /// </summary>
        /// <param name="container"><see cref="Container"/>.</param>
        /// <returns>The result produced by the ICrudService</returns>
        Task<bool> PostContainerAsync(Container container);        

        /// <summary>
        /// Get Error
        /// </summary>
        Error GetError();
    }
}
