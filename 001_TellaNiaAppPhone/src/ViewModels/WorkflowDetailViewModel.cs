/*
 * This is the view model for the workflow detail screen. Shell fills `WorkflowId` and `Uri` from
 * the query string. `OnAppearing` fetches the workflow from `WorkflowService` with `IsBusy` set
 * around the call. `WorkflowTaskCommand` opens a form popup for one of the workflow's actions and
 * then navigates back.
 */
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Services;
using TellaNia.App.Phone.Views.Popup;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    [QueryProperty(nameof(Uri), nameof(Uri))]
    [QueryProperty(nameof(WorkflowId), nameof(WorkflowId))]
    public class WorkflowDetailViewModel : BaseViewModel
    {
        private Workflow workflow;

        private string uri = "";
        public int WorkflowId { get; set; }
        public Workflow Workflow
        {
            get => workflow;
            set
            {
                workflow = value;
                OnPropertyChanged();
            }
        }

        public string Uri
        {
            get => uri;
            set
            {
                uri = value;
                OnPropertyChanged();
            }
        }

        public WorkflowDetailViewModel()
        {
            Title = AppResources.WorkflowDetail;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // `OnLoadWorkflow` is not awaited, so `OnAppearing` returns before the workflow
            // arrives.
            OnLoadWorkflow();
        }

        /// <summary>
        /// A failed fetch is logged and shown as an alert, and `Workflow` keeps its previous value.
        /// </summary>
        public async Task OnLoadWorkflow()
        {
            IsBusy = true;
            try
            {
                Workflow = await WorkflowService.GetWorkflowAsync(WorkflowId);
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadWorkflow, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Looks up the action by `Id` in the loaded workflow and builds the popup's form from
        /// both. The popup is shown, and navigation back starts at once, without waiting for the
        /// popup to close.
        /// </summary>
        public void WorkflowTaskCommand(int actionId)
        {
            Models.Action action = Workflow.Actions.Find(i => i.Id == actionId);
            FormularPopup popup = new FormularPopup();
            popup.CreateFormular(Workflow, action);
            Application.Current.MainPage.Navigation.ShowPopup(popup);
            
            Shell.Current.GoToAsync("..");
        }
    }
}
