/*
 * Loads the stored configuration each time the page appears and binds it to the form. Save writes
 * the bound object back to the store. Delete asks a yes/no question, removes the configuration and
 * moves to the login page. Each failure is logged and shown in an alert.
 */
using System;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Shows the stored configuration, saves changes to it and removes it.
    /// </summary>
    public class ConfigurationViewModel : BaseViewModel
    {
        private Configuration configuration;

        public Command SaveCommand { get; }
        public Command DeleteCommand { get; }
        public Configuration Configuration { get => configuration; set { configuration = value; OnPropertyChanged("Configuration"); } }

        public ConfigurationViewModel()
        {
            Title = AppResources.Configuration;
            SaveCommand = new Command(OnSaveClicked);
            DeleteCommand = new Command(OnDeleteClicked);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            LoadConfiguration();
        }

        private async void LoadConfiguration()
        {
            try
            {
                // The form edits this object directly, so Save writes whatever the fields hold at
                // the moment it is pressed.
                Configuration = await ConfigurationDataStore.GetConfigurationAsync();
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorGetConfiguration, AppResources.Ok);
            }
        }

        private async void OnSaveClicked(object obj)
        {
            try
            {
                // The object that was loaded and edited is passed back as a whole, and the
                // confirmation only appears once the update has completed.
                await ConfigurationDataStore.UpdateConfigurationAsync(Configuration);
                await Application.Current.MainPage.DisplayAlert(AppResources.Message, AppResources.MessageConfigurationSaved, AppResources.Ok);
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSaveConfiguration, AppResources.Ok);
            }
        }

        /// <summary>
        /// Without a configuration the device must be provisioned again, so the login page follows.
        /// </summary>
        private async void OnDeleteClicked(object obj)
        {
            // A two-button DisplayAlert returns true for Yes, and No leaves the configuration
            // untouched.
            if (!await Application.Current.MainPage.DisplayAlert(AppResources.Title, AppResources.QuestionDeleteConfiguration, AppResources.Yes, AppResources.No))
                return;
            try
            {
                await ConfigurationDataStore.DeleteConfigurationAsync();
                // The // prefix makes this an absolute route, so the Shell replaces the current
                // navigation stack instead of pushing the login page onto it.
                await Shell.Current.GoToAsync("//LoginPage");
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorDeleteConfiguration, AppResources.Ok);
            }
        }
    }
}
