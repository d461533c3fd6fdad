/*
 * Sets up the app's Shell navigation. It registers each secondary page under its class name so
 * other code can push it with GoToAsync, sends the user to the login route when the shell is
 * built, and returns there on logout once the user confirms.
 */
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Views;
using System;
using Xamarin.Forms;

namespace TellaNia.App.Phone
{
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();
            // Routes registered this way are relative: they can be pushed onto the current
            // navigation stack but cannot be the target of an absolute "//" route.
            Routing.RegisterRoute(nameof(FilterPage), typeof(FilterPage));
            Routing.RegisterRoute(nameof(HelpPage), typeof(HelpPage));
            Routing.RegisterRoute(nameof(HistoryPage), typeof(HistoryPage));
            Routing.RegisterRoute(nameof(AboutPage), typeof(AboutPage));
            Routing.RegisterRoute(nameof(WorkflowPage), typeof(WorkflowPage));
            Routing.RegisterRoute(nameof(WorkflowDetailPage), typeof(WorkflowDetailPage));
            Routing.RegisterRoute(nameof(WorkflowTaskPage), typeof(WorkflowTaskPage));
            Routing.RegisterRoute(nameof(WorkflowFilterPage), typeof(WorkflowFilterPage));
            Routing.RegisterRoute(nameof(ContainerPage), typeof(ContainerPage));
            Routing.RegisterRoute(nameof(ContainerDetailPage), typeof(ContainerDetailPage));
            Routing.RegisterRoute(nameof(DocumentPage), typeof(DocumentPage));
            Routing.RegisterRoute(nameof(DocumentDetailPage), typeof(DocumentDetailPage));
            Routing.RegisterRoute(nameof(UploadPage), typeof(UploadPage));
            Routing.RegisterRoute(nameof(UploadDetailPage), typeof(UploadDetailPage));
            Routing.RegisterRoute(nameof(FolderPage), typeof(FolderPage));
            Routing.RegisterRoute(nameof(FolderDetailPage), typeof(FolderDetailPage));
            Routing.RegisterRoute(nameof(EventPage), typeof(EventPage));
            Routing.RegisterRoute(nameof(ReminderPage), typeof(ReminderPage));
            Routing.RegisterRoute(nameof(DeadlinePage), typeof(DeadlinePage));
            Routing.RegisterRoute(nameof(LoggingPage), typeof(LoggingPage));
            Routing.RegisterRoute(nameof(ConfigurationPage), typeof(ConfigurationPage));
            Routing.RegisterRoute(nameof(StampPage), typeof(StampPage));
            Routing.RegisterRoute(nameof(StatisticPage), typeof(StatisticPage));

            // A constructor cannot await, so navigation starts and the constructor returns. The
            // leading "//" makes the route absolute, replacing the navigation stack instead of
            // pushing onto it.
            GoToAsync("//LoginPage");
        }

        /// <summary>
        /// Declared async void because event handlers must return void.
        /// </summary>
        private async void OnLogoutClicked(object sender, EventArgs e)
        {
            // DisplayAlert yields true only when the accept button, Yes, is tapped.
            bool result = await Application.Current.MainPage.DisplayAlert(
                      AppResources.Title,
                      AppResources.QuestionLogout,
                      AppResources.Yes,
                      AppResources.No);
            // The absolute route discards any pushed pages; nothing here clears other state.
            if (result)
                await Shell.Current.GoToAsync("//LoginPage");
        }
    }
}
