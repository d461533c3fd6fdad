/*
 * Reads the stored log entries from LogDataStore into Logs whenever LoadLogsCommand runs, ordered
 * by Id. OnAppearing only raises IsBusy, and the load resets it in its finally block.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Lists the local log, newest entry first.
    /// </summary>
    public class LoggingViewModel : BaseViewModel
    {
        public Command LoadLogsCommand { get; }
        public ObservableCollection<Log> Logs { get; }

        public LoggingViewModel()
        {
            Title = AppResources.Logging;
            Logs = new ObservableCollection<Log>();
            LoadLogsCommand = new Command(async () => await OnLoadLogs());
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            IsBusy = true;
        }

        private async Task OnLoadLogs()
        {
            IsBusy = true;
            try
            {
                Logs.Clear();
                // Sorted by Id descending, so entries with Ids 1, 2 and 3 appear as 3, 2, 1.
                foreach (var log in (await LogDataStore.GetLogAsync(true)).OrderByDescending(l => l.Id))
                {
                    Logs.Add(log);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other view models, the exception is not written to the log store
                // here; the user only sees an alert.
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadLogging, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
