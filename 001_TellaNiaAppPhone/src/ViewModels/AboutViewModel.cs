/*
 * Fetches the server version each time the page appears and exposes it next to the app version
 * text from the resources. If the fetch fails, the error is logged and shown in an alert, and
 * ServerVersion keeps its previous value.
 */
using System;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Shows the server's version and the app's version text.
    /// </summary>
    public class AboutViewModel : BaseViewModel
    {
        private string serverVersion = "";

        public string ServerVersion { get => serverVersion; set { serverVersion = value; OnPropertyChanged("ServerVersion"); } }
        public string AppVersion => AppResources.Version;

        public AboutViewModel()
        {
            Title = AppResources.About;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            LoadVersion();
        }

        /// <summary>
        /// This method is async void and OnAppearing does not await it, so any exception has to be
        /// caught in here.
        /// </summary>
        private async void LoadVersion()
        {
            try
            {
                ServerVersion = await IdentificationService.Version();
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadVersion, AppResources.Ok);
            }
        }
    }
}
