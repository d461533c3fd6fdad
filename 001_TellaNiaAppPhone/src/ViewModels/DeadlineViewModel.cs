/*
 * Loads the deadlines in a date range into a list the view binds to. The constructor sets a
 * default range from now to seven days ahead and reads the current localization culture once. The
 * Today and Tomorrow commands narrow the range to a single day and then only set IsBusy. The fetch
 * itself runs only in OnLoadEvents, through LoadEventsCommand: it reads the configuration for its
 * container id, asks the event service for deadlines, and refills the shared Events collection in
 * place.
 */
using Xamarin.Forms;

using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using System;
using TellaNia.App.Phone.Services;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.CommunityToolkit.Helpers;

namespace TellaNia.App.Phone.ViewModels
{
    public class DeadlineViewModel : BaseViewModel
    {
        ObservableCollection<Event> events;
        Event selectedEvent;

        public Command LoadEventsCommand { get; }
        public Command ToDayCommand { get; }
        public Command ToMorrowCommand { get; }

        /// <summary>
        /// Public fields behind FromDate and UntilDate. OnLoadEvents reads these fields directly,
        /// so writing to them skips change notification but still changes the next load.
        /// </summary>
        public DateTime fromDate;
        public DateTime untilDate;

        public ObservableCollection<Event> Events
        {
            get => events;
            set
            {
                events = value;
                OnPropertyChanged("Events");
            }
        }

        public Event SelectedEvent
        {
            get => selectedEvent;
            set
            {
                selectedEvent = value;
                OnPropertyChanged("SelectedEvent");
            }
        }

        public DateTime FromDate
        {
            get => fromDate;
            set
            {
                fromDate = value;
                OnPropertyChanged("FromDate");
            }
        }

        public DateTime UntilDate
        {
            get => untilDate;
            set
            {
                untilDate = value;
                OnPropertyChanged("UntilDate");
            }
        }

        /// <summary>
        /// Set once in the constructor. A later culture change in LocalizationResourceManager is
        /// not picked up unless Culture is assigned again.
        /// </summary>
        public CultureInfo culture;

        public CultureInfo Culture
        {
            get => culture;
            set
            {
                culture = value;
                OnPropertyChanged("Culture");
            }
        }

        public DeadlineViewModel()
        {
            LoadEventsCommand = new Command(async () => await OnLoadEvents());
            ToDayCommand = new Command(OnToDayClicked);
            ToMorrowCommand = new Command(OnToMorrowClicked);
            Title = AppResources.Deadlines;

            Events = new ObservableCollection<Event>();
            FromDate = DateTime.Now;
            UntilDate = DateTime.Now.AddDays(7);
            Culture = LocalizationResourceManager.Current.CurrentCulture;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // IsBusy is raised on appearing only while the list is empty, so coming back to a page
            // that already shows events starts no new busy cycle.
            if (Events.Count == 0)
                IsBusy = true;
        }

        void OnToDayClicked()
        {
            // Both bounds get the same day. OnLoadEvents formats them as yyyy-MM-dd, which drops
            // the time of day, so the query covers just that one day.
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
            // Loads nothing itself; it only sets IsBusy, and the shown code reaches OnLoadEvents
            // only through LoadEventsCommand.
            IsBusy = true;
        }

        async Task OnLoadEvents()
        {
            IsBusy = true;
            try
            {
                // The list is cleared before the fetch, so if the configuration or service call
                // fails it stays empty rather than showing the old range.
                if (Events.Count > 0)
                    Events.Clear();

                var configuration = await ConfigurationDataStore.GetConfigurationAsync();
                // With the default range, the call gets two date-only strings seven days apart.
                var events = await EventService.SearchDeadlinesAsync(configuration.ContainerId, fromDate.ToString("yyyy-MM-dd"), untilDate.ToString("yyyy-MM-dd"));
                foreach (var event_ in events)
                {
                    Events.Add(event_);
                }
            }
            catch (Exception exception)
            {
                await LogDataStore.AddLogAsync(new Log(exception));
                // The exception is logged first and then reported to the user; the finally block
                // resets IsBusy in both outcomes.
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadEvent, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
