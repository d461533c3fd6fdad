using TellaNia.App.Phone.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Services
{
    /// <summary>
    /// Contract for reading the history of a single workflow, selected by its id. Any failure is
    /// read afterwards through GetError.
    /// </summary>
    public interface IHistoryService<T>
    {
        /// <summary>
        /// Search Workflow History.
        /// </summary>
        /// <returns><see cref="Task"/>IEnumerable&lt;T&gt;.</returns>
        Task<IEnumerable<T>> SearchWorkflowHistoryAsync(int workflowId, bool forceRefresh = false);

        /// <summary>
        /// Get Error
        /// </summary>
        Error GetError();
    }
}
