/*
 * Supplies the help page with one localized help text per topic and two commands. The logging
 * command opens the local log page. The logout command asks for confirmation, tells the
 * identification service about the stored user and returns to the login page. Shell fills HelpId
 * from the navigation query.
 */
using System;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Views;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Help topics; HelpId names the topic to open, 0 opens none.
    /// </summary>
    [QueryProperty(nameof(HelpId), nameof(HelpId))]
    public class HelpViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by Shell from the query value named by the QueryProperty attribute on the class.
        /// </summary>
        public int HelpId { get; set; }

        public Command LoggingCommand { get; }
        public Command LogoutCommand { get; }

        public string HelptextId1 => AppResources.HelpTextLogon;
        public string HelptextId2 => AppResources.HelpTextArchive;
        public string HelptextId3 => AppResources.HelpTextDocument;
        public string HelptextId4 => AppResources.HelpTextContainer;
        public string HelptextId5 => AppResources.HelpTextFolder;
        public string HelptextId6 => AppResources.HelpTextWorkflow;
        public string HelptextId7 => AppResources.HelpTextReminder;
        public string HelptextId8 => AppResources.HelpTextEvent;
        public string HelptextId9 => AppResources.HelpTextDeadline;

        public HelpViewModel()
        {
            Title = AppResources.Help;
            LoggingCommand = new Command(OnLoggingClicked);
            LogoutCommand = new Command(OnLogoutClicked);
        }

        private async void OnLoggingClicked(object obj)
        {
            // A relative route, so the log page is pushed onto the current navigation stack.
            await Shell.Current.GoToAsync(nameof(LoggingPage));
        }

        private async void OnLogoutClicked(object obj)
        {
            // DisplayAlert with accept and cancel texts returns true only when the user picks Yes.
            bool result = await Application.Current.MainPage.DisplayAlert(AppResources.Title, AppResources.QuestionLogout, AppResources.Yes, AppResources.No);
            if (result)
            {
                try
                {
                    // Logout is sent only when a user is stored; the user ends on the login page
                    // either way.
                    if (TempDataStore.GetUser() != null)
                    {
                        await IdentificationService.Logout(TempDataStore.GetUser());
                        // Cleared only after Logout returns; if it throws, the exception is logged
                        // and the user stays stored.
                        TempDataStore.SetUser(null);
                    }
                }
                catch (Exception ex)
                {
                    await LogDataStore.AddLogAsync(new Log(ex));
                }
                // The absolute route replaces the navigation stack and is reached even when logout
                // failed.
                await Shell.Current.GoToAsync("//LoginPage");
            }
        }
    }
}
