/*
 * Shell sets ContainerId from the navigation query. When the page appears, OnAppearing fetches
 * that container with IsBusy raised. Save sends the edited object back through PutContainerAsync
 * and shows a confirmation only when the service returns true. Errors are logged and shown in an
 * alert.
 */
using System;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Shows the container given by the ContainerId query parameter and saves changes to it.
    /// </summary>
    [QueryProperty(nameof(ContainerId), nameof(ContainerId))]
    public class ContainerDetailViewModel : BaseViewModel
    {
        private Container container;

        public int ContainerId { get; set; }
        public Command SaveCommand { get; }
        public Container Container { get => container; set { container = value; OnPropertyChanged("Container"); } }

        public ContainerDetailViewModel()
        {
            Title = AppResources.ContainerDetail;
            SaveCommand = new Command(OnSaveClicked);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            LoadContainer();
        }

        private async void LoadContainer()
        {
            // The finally block resets IsBusy whether the fetch succeeds or throws.
            IsBusy = true;
            try
            {
                Container = await ContainerService.GetContainerAsync(ContainerId, true);
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadContainer, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnSaveClicked(object obj)
        {
            // Save does nothing until a container has been loaded.
            if (Container == null)
                return;
            try
            {
                // On false, no alert is shown and the edits stay in the form.
                if (await ContainerService.PutContainerAsync(Container))
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Message, AppResources.MessageContainerSaved, AppResources.Ok);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSaveContainer, AppResources.Ok);
            }
        }
    }
}
