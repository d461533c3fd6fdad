/*
 * Keeps the current workflow filter in memory: one selected type, description, group and state,
 * each null until set, plus reminder and locked flags that start false. ContainsFilter reports
 * whether any of these differs from its starting value; nothing is stored in the database.
 */
using TellaNia.App.Phone.Models;
using System;

namespace TellaNia.App.Phone.Datastore
{
    public class WorkflowDataStore : BaseDataStore, IWorkflowDataStore
    {
        /// <summary>
        /// Null means no type is selected; ContainsFilter treats any non-null value as an active
        /// filter.
        /// </summary>
        WorkflowTyp workflowTyp = null;

        WorkflowDesc workflowDesc = null;

        WorkflowGroup workflowGroup = null;

        WorkflowState workflowState = null;

        bool workflowReminder = false;

        bool workflowLocked = false;

        public WorkflowDataStore() { }

        public WorkflowTyp GetWorkflowTyp()
        {
            return workflowTyp;
        }

        public void SetWorkflowTyp(WorkflowTyp typ)
        {
            workflowTyp = typ;
        }

        public WorkflowDesc GetWorkflowDesc()
        {
            return workflowDesc;
        }

        public void SetWorkflowDesc(WorkflowDesc desc)
        {
            workflowDesc = desc;
        }

        public WorkflowGroup GetWorkflowGroup()
        {
            return workflowGroup;
        }

        public void SetWorkflowGroup(WorkflowGroup group)
        {
            workflowGroup = group;
        }

        public WorkflowState GetWorkflowState()
        {
            return workflowState;
        }

        public void SetWorkflowState(WorkflowState state)
        {
            workflowState = state;
        }

        public bool GetWorkflowReminder()
        {
            return workflowReminder;
        }

        public void SetWorkflowReminder(bool reminder)
        {
            workflowReminder = reminder;
        }

        public bool GetWorkflowLocked()
        {
            return workflowLocked;
        }

        public void SetWorkflowLocked(bool locked)
        {
            workflowLocked = locked;
        }

        /// <summary>
        /// Checks in order and stops at the first set value; for example, only workflowLocked true
        /// gives true, while all null and both flags false give false. Setting a selection back to
        /// null removes it from the filter.
        /// </summary>
        public bool ContainsFilter()
        {
            try {
                if (workflowTyp != null)
                    return true;

                if (workflowDesc != null)
                    return true;

                if (workflowGroup != null)
                    return true;

                if(workflowState != null)
                    return true;

                if (workflowReminder || workflowLocked)
                    return true;

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
