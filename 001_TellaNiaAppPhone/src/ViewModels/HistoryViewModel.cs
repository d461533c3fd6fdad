/*
 * Loads the history entries of one workflow into Histories through HistoryService whenever
 * LoadHistoryCommand runs. Shell sets WorkflowId from the navigation query. OnAppearing only
 * raises the busy flag, and the command's handler sets it back once loading ends.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Lists the history of the workflow given by the WorkflowId query parameter.
    /// </summary>
    [QueryProperty(nameof(WorkflowId), nameof(WorkflowId))]
    public class HistoryViewModel : BaseViewModel
    {
        public int WorkflowId { get; set; }
        public Command LoadHistoryCommand { get; }
        public ObservableCollection<History> Histories { get; }

        public HistoryViewModel()
        {
            Title = AppResources.History;
            Histories = new ObservableCollection<History>();
            LoadHistoryCommand = new Command(async () => await OnLoadHistory());
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Only the busy flag is set here; the handler behind LoadHistoryCommand does the
            // loading and resets IsBusy.
            IsBusy = true;
        }

        private async Task OnLoadHistory()
        {
            IsBusy = true;
            try
            {
                // Cleared first, so a failed load leaves an empty list rather than another
                // workflow's entries.
                Histories.Clear();
                // WorkflowId stays 0 when no query value arrived, and the service is called with
                // it as is.
                foreach (var history in await HistoryService.SearchWorkflowHistoryAsync(WorkflowId, true))
                {
                    Histories.Add(history);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadHistory, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
