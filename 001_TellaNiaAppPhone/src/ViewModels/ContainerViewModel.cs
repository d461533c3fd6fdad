/*
 * Searches containers for SearchText and fills Containers with the results. Picking an entry opens
 * its detail page, with the id passed as the ContainerId query parameter. Creating posts
 * NewContainer and, on success, searches for the new name so the created container shows up in the
 * list. IsBusy covers only the search.
 */
using System;
using System.Collections.ObjectModel;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Views;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Searches containers, opens the picked one and creates new ones.
    /// </summary>
    public class ContainerViewModel : BaseViewModel
    {
        private string searchText = "";
        private Container selectedContainer;
        /// <summary>
        /// Bound to the create form. It is replaced by a fresh instance after a successful post,
        /// which empties the form.
        /// </summary>
        private Container newContainer = new Container();

        public Command SearchCommand { get; }
        public Command OpenContainerCommand { get; }
        public Command CreateCommand { get; }
        public ObservableCollection<Container> Containers { get; }

        public string SearchText { get => searchText; set { searchText = value; OnPropertyChanged("SearchText"); } }
        public Container SelectedContainer { get => selectedContainer; set { selectedContainer = value; OnPropertyChanged("SelectedContainer"); } }
        public Container NewContainer { get => newContainer; set { newContainer = value; OnPropertyChanged("NewContainer"); } }

        public ContainerViewModel()
        {
            Title = AppResources.Container;
            Containers = new ObservableCollection<Container>();
            SearchCommand = new Command(OnSearchClicked);
            OpenContainerCommand = new Command(OnOpenContainer);
            CreateCommand = new Command(OnCreateClicked);
        }

        private async void OnSearchClicked(object obj)
        {
            IsBusy = true;
            try
            {
                // The list is emptied before the call, so a failed search leaves it empty rather
                // than showing old results.
                Containers.Clear();
                // A null search text is sent as "".
                foreach (var container in await ContainerService.SearchContainerAsync(SearchText ?? "", true))
                {
                    Containers.Add(container);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSearchContainer, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnOpenContainer(object obj)
        {
            if (SelectedContainer == null)
                return;
            // The id is copied first because SelectedContainer is cleared next. Clearing the
            // selection lets the same row be picked again later.
            int id = SelectedContainer.Id;
            SelectedContainer = null;
            // Example: id 42 navigates to "ContainerDetailPage?ContainerId=42".
            await Shell.Current.GoToAsync($"{nameof(ContainerDetailPage)}?{nameof(ContainerDetailViewModel.ContainerId)}={id}");
        }

        private async void OnCreateClicked(object obj)
        {
            // Only the organisation name is checked, and a name made only of spaces counts as
            // missing.
            if (String.IsNullOrWhiteSpace(NewContainer.Organisation.Bezeichnung))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.MessageContainerName, AppResources.Ok);
                return;
            }
            try
            {
                if (await ContainerService.PostContainerAsync(NewContainer))
                {
                    // The name is read before NewContainer is replaced and then becomes the search
                    // text for the reload below.
                    SearchText = NewContainer.Organisation.Bezeichnung;
                    NewContainer = new Container();
                    await Application.Current.MainPage.DisplayAlert(AppResources.Message, AppResources.MessageContainerCreated, AppResources.Ok);
                    // This call is not awaited. The search runs on its own, sets IsBusy and
                    // handles its own errors.
                    OnSearchClicked(null);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorCreateContainer, AppResources.Ok);
            }
        }
    }
}
