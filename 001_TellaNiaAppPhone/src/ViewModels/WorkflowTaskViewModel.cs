/*
 * Shows one workflow, chosen by the WorkflowId query parameter, and lets the user open its
 * document files and containers or start one of its actions in a form popup. The workflow reloads
 * on every appearance; the load and open handlers set IsBusy for their duration and log and alert
 * on failure instead of throwing.
 */
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Views.Popup;
using Xamarin.CommunityToolkit.Extensions;
using TellaNia.App.Phone.Resources;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Shell assigns WorkflowId from the query parameter of the same name, which WorkflowViewModel
    /// supplies when opening WorkflowTaskPage.
    /// </summary>
    [QueryProperty(nameof(WorkflowId), nameof(WorkflowId))]
    public class WorkflowTaskViewModel : BaseViewModel
    {
        public Command LoadDocumentCommand { get; }
        public Command LoadContainerCommand { get; }

        private Workflow workflow;
        public int WorkflowId { get; set; }
        public Workflow Workflow { get => workflow; set { workflow = value; OnPropertyChanged("Workflow"); } }

        public WorkflowTaskViewModel()
        {
            LoadDocumentCommand = new Command(OnLoadDocument);
            LoadContainerCommand = new Command(OnLoadContainer);

            Title = AppResources.WorkflowTask;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited, so OnAppearing returns while the fetch runs and IsBusy covers the wait.
            OnLoadWorkflow();
        }

        public async Task OnLoadWorkflow()
        {
            IsBusy = true;
            try
            {
                // On failure Workflow keeps its previous value, which is null on the first load.
                Workflow = await WorkflowService.GetWorkflowAsync(WorkflowId, true);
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

        private async void OnLoadDocument(object documentId)
        {
            IsBusy = true;
            try
            {
                // The command parameter must be a boxed int; anything else throws here and is
                // reported as a document load error.
                Dokument document = (await DocumentService.GetDocumentAsync(id: (int)documentId, forceRefresh: false));

                if (document != null)
                {
                    var data = await DocumentService.GetDocumentFileAsync(document.Id, false);
                    if (data != null)
                    {
                        // The returned document's Path and Extension become query values for the
                        // detail page; if no document or file comes back, nothing happens and no
                        // message is shown.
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
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnLoadContainer(object containerId)
        {
            IsBusy = true;
            try
            {
                await Shell.Current.GoToAsync(String.Format("{0}?{1}={2}", "ContainerDetailPage", "ContainerId", containerId));
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSelectContainer, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void WorkflowTaskCommand(int actionId)
        {
            // Needs Workflow loaded; if no action has actionId, Find gives null and that is passed
            // on to the form.
            Models.Action selectedAction = Workflow.Actions.Find(i => i.Id == actionId);

            FormularPopup popupView = new FormularPopup();
            popupView.CreateFormular(Workflow, selectedAction);
            Application.Current.MainPage.Navigation.ShowPopup(popupView);

            // Navigation back starts right after the popup is shown and is not awaited.
            Shell.Current.GoToAsync("..");
        }
    }
}
