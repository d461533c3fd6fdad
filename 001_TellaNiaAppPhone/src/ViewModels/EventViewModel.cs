/*
 * Works like DeadlineViewModel but loads general events instead of deadlines. It defaults to a
 * seven-day range from now, and the Today and Tomorrow commands narrow the range and set IsBusy.
 * Only OnLoadEvents, run through LoadEventsCommand, fetches events for the configured container
 * and refills the shared Events collection. Culture is taken once, at construction, from the
 * current localization culture.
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
    public class EventViewModel : BaseViewModel
    {
        ObservableCollection<Event> events;
        Event selectedEvent;

        public Command LoadEventsCommand { get; }
        public Command ToDayCommand { get; }
        public Command ToMorrowCommand { get; }

        /// <summary>
        /// Public backing fields; OnLoadEvents reads them directly rather than through FromDate and
        /// UntilDate.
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

        public EventViewModel()
        {
            LoadEventsCommand = new Command(async () => await OnLoadEvents());
            ToDayCommand = new Command(OnToDayClicked);
            ToMorrowCommand = new Command(OnToMorrowClicked);
            Title = AppResources.Events;

            Events = new ObservableCollection<Event>();
            FromDate = DateTime.Now;
            UntilDate = DateTime.Now.AddDays(7);
            Culture = LocalizationResourceManager.Current.CurrentCulture;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // IsBusy is raised on appearing only while the list is empty, so returning to a filled
            // list leaves it as it is.
            if (Events.Count == 0)
                IsBusy = true;
        }

        void OnToDayClicked()
        {
            FromDate = DateTime.Now;
            UntilDate = DateTime.Now;
            Refresh();
        }

        void OnToMorrowClicked()
        {
            // Both bounds become the same next day. Formatting as yyyy-MM-dd drops the time part,
            // so the query spans one calendar day.
            FromDate = DateTime.Now.AddDays(1);
            UntilDate = DateTime.Now.AddDays(1);
            Refresh();
        }

        public void Refresh()
        {
            // Only sets IsBusy; it does not call OnLoadEvents itself.
            IsBusy = true;
        }

        async Task OnLoadEvents()
        {
            IsBusy = true;
            try
            {
                // The list is cleared before the awaited calls, so a failed load leaves it empty
                // instead of showing the previous range.
                if (Events.Count > 0)
                    Events.Clear();

                var configuration = await ConfigurationDataStore.GetConfigurationAsync();
                // Uses SearchEventsAsync where DeadlineViewModel uses SearchDeadlinesAsync; the
                // arguments and date format are the same.
                var events = await EventService.SearchEventsAsync(configuration.ContainerId, fromDate.ToString("yyyy-MM-dd"), untilDate.ToString("yyyy-MM-dd"));
                foreach (var event_ in events)
                {
                    Events.Add(event_);
                }
            }
            catch (Exception exception)
            {
                await LogDataStore.AddLogAsync(new Log(exception));
                // After the exception is logged, the user sees the load-event error alert, and
                // finally then clears IsBusy.
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadEvent, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
