/*
 * Backs the folder page with three commands: search fills Folders from MappeService, opening a
 * selected result navigates to the folder detail page, and create posts NewFolder. SearchText,
 * SelectedFolder and NewFolder raise change notices so the bound view follows them. After a
 * successful create, the new folder's name is copied into SearchText and the search is rerun, so
 * the list then shows matches for that name. Failures of search and create are written to the
 * local log and reported in an alert.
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
    /// Searches folders of any parent, opens the picked one and creates new ones.
    /// </summary>
    public class FolderViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound to the search entry; if the view sets it to null, OnSearchClicked sends an empty
        /// string in its place.
        /// </summary>
        private string searchText = "";
        private Mappe selectedFolder;
        /// <summary>
        /// Holds the fields of the folder being entered; a fresh instance replaces it after a
        /// successful post, which empties the form.
        /// </summary>
        private Mappe newFolder = new Mappe();

        public Command SearchCommand { get; }
        public Command OpenFolderCommand { get; }
        public Command CreateCommand { get; }
        public ObservableCollection<Mappe> Folders { get; }

        public string SearchText { get => searchText; set { searchText = value; OnPropertyChanged("SearchText"); } }
        public Mappe SelectedFolder { get => selectedFolder; set { selectedFolder = value; OnPropertyChanged("SelectedFolder"); } }
        public Mappe NewFolder { get => newFolder; set { newFolder = value; OnPropertyChanged("NewFolder"); } }

        public FolderViewModel()
        {
            Title = AppResources.Folders;
            Folders = new ObservableCollection<Mappe>();
            SearchCommand = new Command(OnSearchClicked);
            OpenFolderCommand = new Command(OnOpenFolder);
            CreateCommand = new Command(OnCreateClicked);
        }

        private async void OnSearchClicked(object obj)
        {
            IsBusy = true;
            try
            {
                // Cleared before the service call, so a failed search leaves the old results gone
                // rather than shown.
                Folders.Clear();
                // -1 searches below every parent.
                foreach (var folder in await MappeService.SearchMappeAsync(SearchText ?? "", -1, true))
                {
                    Folders.Add(folder);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSearchFolder, AppResources.Ok);
            }
            finally
            {
                // Reset in finally so the busy indicator stops after success and after an error
                // alike.
                IsBusy = false;
            }
        }

        private async void OnOpenFolder(object obj)
        {
            if (SelectedFolder == null)
                return;
            // The id is copied before the selection is cleared, because SelectedFolder is null
            // afterwards.
            int id = SelectedFolder.Id;
            // Clearing the selection first means picking the same folder again later is still a
            // change of SelectedFolder.
            SelectedFolder = null;
            // With id 42 the route is FolderDetailPage?MappeId=42, and Shell passes 42 as the
            // MappeId query value.
            await Shell.Current.GoToAsync($"{nameof(FolderDetailPage)}?{nameof(FolderDetailViewModel.MappeId)}={id}");
        }

        private async void OnCreateClicked(object obj)
        {
            // A null, empty or whitespace-only name ends here with an alert, and nothing is
            // posted.
            if (String.IsNullOrWhiteSpace(NewFolder.Bezeichnung))
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.MessageFolderName, AppResources.Ok);
                return;
            }
            try
            {
                // A false result changes nothing and shows no message.
                if (await MappeService.PostMappeAsync(NewFolder))
                {
                    // Must run before NewFolder is replaced, since the fresh instance carries no
                    // name.
                    SearchText = NewFolder.Bezeichnung;
                    NewFolder = new Mappe();
                    await Application.Current.MainPage.DisplayAlert(AppResources.Message, AppResources.MessageFolderCreated, AppResources.Ok);
                    // Not awaited because OnSearchClicked is async void; it catches and reports
                    // its own errors.
                    OnSearchClicked(null);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorCreateFolder, AppResources.Ok);
            }
        }
    }
}
