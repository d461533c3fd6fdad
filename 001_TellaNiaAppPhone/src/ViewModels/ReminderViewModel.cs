/*
 * Holds a date range and the reminder events found for it. Loading clears the collection, reads
 * ContainerId from the stored configuration, and queries EventService for the range formatted as
 * yyyy-MM-dd, then appends the results. Errors are logged and shown as an alert. The Today and
 * Tomorrow commands and Refresh only change the range and set IsBusy, while the query itself runs
 * through LoadEventsCommand.
 */
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    public class ReminderViewModel: BaseViewModel
    {
        private ObservableCollection<Event> events;
        private Event selectedEvent;

        /// <summary>
        /// These public fields back the properties below. OnLoadEvents reads fromDate and untilDate
        /// directly, and assigning the fields skips change notification.
        /// </summary>
        public DateTime fromDate;
        public DateTime untilDate;
        public CultureInfo culture;

        public Command LoadEventsCommand { get; }
        public Command ToDayCommand { get; }
        public Command ToMorrowCommand { get; }
      
        public ObservableCollection<Event> Events { get => events; set { events = value; OnPropertyChanged("Events"); } }
        public Event SelectedEvent { get => selectedEvent; set { selectedEvent = value; OnPropertyChanged("SelectedEvent"); } }
        public DateTime FromDate { get => fromDate; set { fromDate = value; OnPropertyChanged("FromDate"); } }
        public DateTime UntilDate { get => untilDate; set { untilDate = value; OnPropertyChanged("UntilDate"); } }
        public CultureInfo Culture { get => culture; set { culture = value; OnPropertyChanged("Culture"); } }

        public ReminderViewModel()
        {
            LoadEventsCommand = new Command(async () => await OnLoadEvents());
            ToDayCommand = new Command(OnToDayClicked);
            ToMorrowCommand = new Command(OnToMorrowClicked);
            Title = AppResources.Reminder;
            Events = new ObservableCollection<Event>();
            // The default range runs from now to seven days later. The time of day never reaches
            // the query.
            FromDate = DateTime.Now;
            UntilDate = DateTime.Now.AddDays(7);
            Culture = LocalizationResourceManager.Current.CurrentCulture;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // IsBusy is set only while nothing has been loaded yet, so returning to the page keeps
            // the existing events.
            if (Events.Count == 0)
            {
                IsBusy = true;
            }
        }

        /// <summary>
        /// Both bounds are set to now, so the range formats to a single day. OnToMorrowClicked does
        /// the same for the next day.
        /// </summary>
        void OnToDayClicked()
        {
            FromDate = DateTime.Now;
            UntilDate = DateTime.Now;
            Refresh();
        }

        void OnToMorrowClicked()
        {
            FromDate = DateTime.Now.AddDays(1);
            UntilDate = DateTime.Now.AddDays(1);
            Refresh();
        }

        public void Refresh()
        {     
            IsBusy = true;
        }

        /// <summary>
        /// Clears the collection before querying, so results replace the old list instead of adding
        /// to it. IsBusy is reset in finally, including after a failed load.
        /// </summary>
        private async Task OnLoadEvents()
        {
            IsBusy = true;

            try
            {
                if (Events.Count > 0)
                {
                    Events.Clear();
                }
                
                var configuration = await ConfigurationDataStore.GetConfigurationAsync();
                var events = await EventService.SearchWiedervorlagenAsync(configuration.ContainerId, fromDate.ToString("yyyy-MM-dd"), untilDate.ToString("yyyy-MM-dd"), true);
                
                foreach (var eventEntry in events)
                {
                    Events.Add(eventEntry);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadEvent, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }              
    }
}
