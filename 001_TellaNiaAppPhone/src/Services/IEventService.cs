using TellaNia.App.Phone.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Services
{
    /// <summary>
    /// EventService.
    /// </summary>
    public interface IEventService<T>
    {
        /// <summary>
        /// Search for Wiedervorlage
        /// </summary>
        Task<IEnumerable<T>> SearchWiedervorlagenAsync(int containerId, string von, string bis, bool forceRefresh = false);

        /// <summary>
        /// Search for Events
        /// </summary>
        Task<IEnumerable<T>> SearchEventsAsync(int containerId, string von, string bis, bool forceRefresh = false);

        /// <summary>
        /// Search for Deadlines
        /// </summary>
        Task<IEnumerable<T>> SearchDeadlinesAsync(int containerId, string von, string bis, bool forceRefresh = false);

        /// <summary>
        /// Get Error
        /// </summary>
        Error GetError();
    }
}
