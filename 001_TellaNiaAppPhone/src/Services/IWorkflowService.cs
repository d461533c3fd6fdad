using TellaNia.App.Phone.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Services
{
    /// <summary>
    /// WorkflowService.
    /// </summary>
    public interface IWorkflowService<T>
    {
        /// <summary>
        /// Search for Workflows
        /// </summary>
        Task<IEnumerable<T>> SearchWorkflowsAsync(bool forceRefresh = false);

        /// <summary>
        /// Search for Workflow Types
        /// </summary>
        Task<IEnumerable<WorkflowTyp>> SearchWorkflowTypesAsync(bool forceRefresh = false);

        /// <summary>
        /// Search for Workflow Descriptions
        /// </summary>
        Task<IEnumerable<WorkflowDesc>> SearchWorkflowDescAsync(bool forceRefresh = false);

        /// <summary>
        /// Search for Group
        /// </summary>
        Task<IEnumerable<WorkflowGroup>> SearchWorkflowGroupAsync(bool forceRefresh = false);

        /// <summary>
        /// Search for State
        /// </summary>
        Task<IEnumerable<WorkflowState>> SearchWorkflowStateAsync(int id, bool forceRefresh = false);

        /// <summary>
        /// Gets the Workflow Async.
        /// </summary>
        /// <param name="workflowId"><see cref="int"/>Id used when gatting the Workflow record.</param>
        /// <returns><see cref="Task"/>.</returns>
        Task<T> GetWorkflowAsync(int workflowId, bool forceRefresh = false);

        /// <summary>
        /// Posts a Workflow Action.
        /// </summary>
        /// <returns><see cref="Task"/>bool.</returns>
        Task<bool> PostWorkflowActionAsync(Models.Action action, bool forceRefresh = false);

        /// <summary>
        /// Get Error
        /// </summary>
        Error GetError();
    }
}
