/*
 * Popup that shows a workflow's title and an action's name and lets the user edit the action's
 * comment. CreateFormular must run first, since sending without a stored workflow and action only
 * closes with false. The popup resolves the workflow service and log store through
 * DependencyService. A failed post is logged and alerted, and the popup stays open.
 */
using System;
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views.Popup
{
    /// <summary>
    /// Form for one workflow action; sending posts the action with its comment and closes the popup
    /// with the result.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormularPopup : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        private Workflow workflow;
        private Models.Action action;

        /// <summary>
        /// Resolved from DependencyService on each access rather than kept in a field.
        /// </summary>
        private IWorkflowService<Workflow> WorkflowService => DependencyService.Get<IWorkflowService<Workflow>>();
        private ILogDataStore<Log> LogDataStore => DependencyService.Get<ILogDataStore<Log>>();

        public FormularPopup()
        {
            InitializeComponent();
        }

        public void CreateFormular(Workflow workflow, Models.Action action)
        {
            this.workflow = workflow;
            this.action = action;
            // Null-conditional reads let either argument be null; the labels then show no text,
            // and sending dismisses with false.
            WorkflowLabel.Text = workflow?.Titel;
            ActionLabel.Text = action?.Bezeichnung;
            KommentarEditor.Text = action?.Kommentar;
        }

        async void OnSendClicked(object sender, EventArgs e)
        {
            if (workflow == null || action == null)
            {
                Dismiss(false);
                return;
            }
            try
            {
                // The action instance passed in is changed in place, so the caller's object
                // carries the WorkflowId and comment afterwards.
                action.WorkflowId = workflow.Id;
                // An editor with null text sends an empty comment.
                action.Kommentar = KommentarEditor.Text ?? "";
                // The dismiss result is the boolean the service returns, so the caller can tell
                // success from a rejected post.
                Dismiss(await WorkflowService.PostWorkflowActionAsync(action));
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                // No Dismiss here, so the user can retry or cancel.
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorWorkflowAction, AppResources.Ok);
            }
        }

        void OnCancelClicked(object sender, EventArgs e)
        {
            Dismiss(false);
        }
    }
}
