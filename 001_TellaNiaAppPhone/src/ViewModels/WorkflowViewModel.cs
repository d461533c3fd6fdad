/*
 * Drives the workflow list page: LoadWorkflowsCommand fills Workflows from WorkflowService, and
 * the other commands navigate through Shell to the task, filter, history, document and container
 * pages, the task and history ones only when SelectedWorkflow is set. OnAppearing picks the filter
 * icon from WorkflowDataStore and sets IsBusy while the list is empty, but loads nothing itself;
 * OnLoadWorkflows is what clears IsBusy again. Failures are logged to LogDataStore and shown as
 * alerts rather than thrown.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Services;
using Xamarin.CommunityToolkit.Extensions;
using TellaNia.App.Phone.Views.Popup;
using TellaNia.App.Phone.Resources;

namespace TellaNia.App.Phone.ViewModels
{
    public class WorkflowViewModel : BaseViewModel
    {
        private Workflow selectedWorkflow;

        public WorkflowViewModel()
        {
            // Wrapped in an async lambda because Command takes a delegate without a result while
            // OnLoadWorkflows returns Task.
            LoadWorkflowsCommand = new Command(async () => await OnLoadWorkflows());
            LoadDocumentCommand = new Command(OnLoadDocument);
            LoadContainerCommand = new Command(OnLoadContainer);
            WorkflowTaskCommand = new Command(OnWorkflowTaskClicked);
            WorkflowFilterCommand = new Command(OnWorkflowFilterClicked);
            HistoryCommand = new Command(OnHistoryClicked);

            Title = AppResources.Workflow;
            Workflows = new ObservableCollection<Workflow>();
        }

        public Command LoadWorkflowsCommand { get; }
        public Command LoadDocumentCommand { get; }
        public Command LoadContainerCommand { get; }
        public Command WorkflowTaskCommand { get; }
        public Command WorkflowFilterCommand { get; }
        public Command HistoryCommand { get; }

        public ObservableCollection<Workflow> workflows { get; private set; }
        public ObservableCollection<Workflow> Workflows { get => workflows; set { workflows = value; OnPropertyChanged("Workflows"); } }
        public Workflow SelectedWorkflow { get => selectedWorkflow; set { selectedWorkflow = value; OnPropertyChanged("SelectedWorkflow"); } }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // The filled icon signals that a stored filter exists, so the state set on
            // WorkflowFilterPage shows up when the user returns here.
            if (WorkflowDataStore.ContainsFilter())
            {
                FilterImage = ImageSource.FromFile("filter_fill.png");
            }
            else
            {
                FilterImage = ImageSource.FromFile("filter.png");
            }

            // Only an empty list raises IsBusy, so returning from a detail page keeps the loaded
            // entries without a busy indicator.
            if (Workflows.Count == 0)
            {
                IsBusy = true;
            }
        }

        private async System.Threading.Tasks.Task OnLoadWorkflows()
        {
            IsBusy = true;

            try
            {
                // The inner catch sits inside the outer try so IsBusy is cleared only after the
                // error alert has been dismissed.
                try
                {
                    // Cleared before the fetch, so a failed fetch leaves the list empty rather
                    // than showing stale entries; items keep the service's order, unsorted.
                    Workflows.Clear();
                    foreach (var workflow in (await WorkflowService.SearchWorkflowsAsync(forceRefresh: true)))
                    {
                        Workflows.Add(workflow);
                    }
                }
                catch (Exception ex)
                {
                    await LogDataStore.AddLogAsync(new Log(ex));
                    await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadWorkflow, AppResources.Ok);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnLoadDocument(object documentId)
        {
            try
            {
                // The parameter must be a boxed int; unlike the task page, this handler does not
                // touch IsBusy.
                Dokument document = (await DocumentService.GetDocumentAsync(id: (int)documentId, forceRefresh: false));

                if (document != null)
                {
                    var data = await DocumentService.GetDocumentFileAsync(document.Id, false);
                    if (data != null)
                    {
                        // Writing the file returns a document whose Path and Extension are passed
                        // on as query values to DocumentDetailPage.
                        document = await DocumentDataStore.WriteDocumentFileAsync(data, document);
                        await Shell.Current.GoToAsync(String.Format("{0}?{1}={2}&{3}={4}&{5}={6}", "DocumentDetailPage", "Id", document.Id, "Uri", document.Path, "Extension", document.Extension));
                    }
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadDocument, AppResources.Ok);
            }
        }

        private async void OnLoadContainer(object containerId)
        {
            try
            {
                // containerId goes into the query as its string form, unchecked.
                await Shell.Current.GoToAsync(String.Format("{0}?{1}={2}", "ContainerDetailPage", "ContainerId", containerId));
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSelectContainer, AppResources.Ok);
            }
        }

        /// <summary>
        /// The detail page shows the downloaded file; a failed download is logged and shown as
        /// the load error instead.
        /// </summary>
        public async void OnSelectWorkflowTapped()
        {
            try
            {
                if (SelectedWorkflow != null)
                {
                    if (SelectedWorkflow.Dokument != null)
                    {
                        var data = await DocumentService.GetDocumentFileAsync(SelectedWorkflow.Dokument.Id, false);
                        // When the download gives null, the stored document is left as is and
                        // navigation still goes ahead with whatever Path it already had.
                        if (data != null)
                        {
                            // The written document replaces SelectedWorkflow.Dokument, so the Path
                            // sent below points at the written file.
                            SelectedWorkflow.Dokument = await DocumentDataStore.WriteDocumentFileAsync(data, SelectedWorkflow.Dokument);
                        }
                        await Shell.Current.GoToAsync(String.Format("{0}?{1}={2}&{3}={4}", "WorkflowDetailPage", "WorkflowId", SelectedWorkflow.Id, "Uri", SelectedWorkflow.Dokument.Path));
                    }
                    else
                    {
                        // A workflow without a document is shown as a message, not an error, and
                        // no navigation happens.
                        await Application.Current.MainPage.DisplayAlert(AppResources.Message, AppResources.ErrorShowWorkflowDocument, AppResources.Ok);
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSelectWorkflow, AppResources.Ok);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadDocument, AppResources.Ok);
            }
        }

        private async void OnWorkflowTaskClicked(object obj)
        {
            if (SelectedWorkflow != null)
            {
                // The WorkflowId key matches the QueryProperty on WorkflowTaskViewModel.
                await Shell.Current.GoToAsync(String.Format("{0}?{1}={2}", "WorkflowTaskPage", "WorkflowId", SelectedWorkflow.Id));
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSelectWorkflow, AppResources.Ok);
            }
        }

        private async void OnWorkflowFilterClicked(object obj)
        {
            // The single placeholder yields just the route name, with no query values, so the
            // filter page reads its state from WorkflowDataStore.
            await Shell.Current.GoToAsync(String.Format("{0}", "WorkflowFilterPage"));
        }

        private async void OnHistoryClicked(object obj)
        {
            if (SelectedWorkflow != null)
            {
                // HistoryPage gets the selected workflow's Id under the same WorkflowId key.
                await Shell.Current.GoToAsync(String.Format("{0}?{1}={2}", "HistoryPage", "WorkflowId", SelectedWorkflow.Id));
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSelectWorkflow, AppResources.Ok);
            }
        }
    }
}
