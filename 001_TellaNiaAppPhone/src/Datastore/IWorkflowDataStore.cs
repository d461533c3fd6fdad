/*
 * Contract for the current workflow filter: get and set a type, description, group and state
 * selection plus reminder and locked flags, and ask whether any of them is set.
 */
using TellaNia.App.Phone.Models;

namespace TellaNia.App.Phone.Datastore
{
    public interface IWorkflowDataStore
    {
        WorkflowTyp GetWorkflowTyp();

        void SetWorkflowTyp(WorkflowTyp typ);

        WorkflowDesc GetWorkflowDesc();

        void SetWorkflowDesc(WorkflowDesc desc);

        WorkflowGroup GetWorkflowGroup();

        void SetWorkflowGroup(WorkflowGroup group);

        WorkflowState GetWorkflowState();

        void SetWorkflowState(WorkflowState state);

        bool GetWorkflowReminder();

        void SetWorkflowReminder(bool reminder);

        bool GetWorkflowLocked();

        void SetWorkflowLocked(bool locked);

        bool ContainsFilter();
    }
}
