/*
 * Loads the stored configuration when the page appears and lets the user search containers and
 * folders. A picked container goes into ContainerId and ContainerText, and a picked folder into
 * MappeId and MappeText; either one is saved at once. Clear sets all four back to 0 and "" and
 * empties both selections. ShowFilterAsync in BaseViewModel compares ContainerId between calls, so
 * a container pick or a clear made here is what the list pages later see as a changed scope. The
 * pick and clear handlers do nothing while Configuration is null, as after a failed load.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Keeps the container and folder scope of searches and lists in the stored configuration.
    /// </summary>
    public class FilterViewModel : BaseViewModel
    {
        /// <summary>
        /// This is the object the store returned. The pick and clear handlers change it in place
        /// and then save it.
        /// </summary>
        private Configuration configuration;
        private string containerSearchText = "";
        private string folderSearchText = "";
        private Container selectedContainer;
        private Mappe selectedFolder;

        public Command SearchContainerCommand { get; }
        public Command SearchFolderCommand { get; }
        public Command PickContainerCommand { get; }
        public Command PickFolderCommand { get; }
        public Command ClearCommand { get; }
        public ObservableCollection<Container> Containers { get; }
        public ObservableCollection<Mappe> Folders { get; }

        public Configuration Configuration { get => configuration; set { configuration = value; OnPropertyChanged("Configuration"); } }
        public string ContainerSearchText { get => containerSearchText; set { containerSearchText = value; OnPropertyChanged("ContainerSearchText"); } }
        public string FolderSearchText { get => folderSearchText; set { folderSearchText = value; OnPropertyChanged("FolderSearchText"); } }
        public Container SelectedContainer { get => selectedContainer; set { selectedContainer = value; OnPropertyChanged("SelectedContainer"); } }
        public Mappe SelectedFolder { get => selectedFolder; set { selectedFolder = value; OnPropertyChanged("SelectedFolder"); } }

        public FilterViewModel()
        {
            Title = AppResources.Filter;
            Containers = new ObservableCollection<Container>();
            Folders = new ObservableCollection<Mappe>();
            SearchContainerCommand = new Command(OnSearchContainer);
            SearchFolderCommand = new Command(OnSearchFolder);
            PickContainerCommand = new Command(OnPickContainer);
            PickFolderCommand = new Command(OnPickFolder);
            ClearCommand = new Command(OnClearClicked);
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
                Configuration = await ConfigurationDataStore.GetConfigurationAsync();
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorGetConfiguration, AppResources.Ok);
            }
        }

        private async void OnSearchContainer(object obj)
        {
            try
            {
                // The results replace the list on every search, and a failed search leaves it
                // empty.
                Containers.Clear();
                foreach (var container in await ContainerService.SearchContainerAsync(ContainerSearchText ?? "", true))
                {
                    Containers.Add(container);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSearchContainer, AppResources.Ok);
            }
        }

        private async void OnSearchFolder(object obj)
        {
            try
            {
                // The list is emptied first, as with containers, and a null text is searched as
                // "".
                Folders.Clear();
                foreach (var folder in await MappeService.SearchMappeAsync(FolderSearchText ?? "", -1, true))
                {
                    Folders.Add(folder);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSearchFolder, AppResources.Ok);
            }
        }

        /// <summary>
        /// The container is kept by its organisation id, as the archive does.
        /// </summary>
        private async void OnPickContainer(object obj)
        {
            // Nothing is saved unless an entry is selected and the configuration has loaded.
            if (SelectedContainer == null || Configuration == null)
                return;
            Configuration.ContainerId = SelectedContainer.Organisation.Id;
            Configuration.ContainerText = SelectedContainer.Organisation.Bezeichnung;
            await SaveConfiguration();
        }

        private async void OnPickFolder(object obj)
        {
            if (SelectedFolder == null || Configuration == null)
                return;
            // Picking a folder leaves the container scope as it is, and picking a container leaves
            // the folder as it is. Each part of the scope is stored on its own.
            Configuration.MappeId = SelectedFolder.Id;
            Configuration.MappeText = SelectedFolder.Bezeichnung;
            await SaveConfiguration();
        }

        private async void OnClearClicked(object obj)
        {
            if (Configuration == null)
                return;
            // 0 and "" are the starting values of a new Configuration.
            Configuration.ContainerId = 0;
            Configuration.ContainerText = "";
            Configuration.MappeId = 0;
            Configuration.MappeText = "";
            // The selections are cleared too, so neither picker keeps showing the removed choice.
            SelectedContainer = null;
            SelectedFolder = null;
            await SaveConfiguration();
        }

        /// <summary>
        /// The pick and clear handlers share this method. It logs errors and shows them in an
        /// alert, so those handlers never see an exception.
        /// </summary>
        private async Task SaveConfiguration()
        {
            try
            {
                await ConfigurationDataStore.UpdateConfigurationAsync(Configuration);
                // The fields of Configuration raise no change notifications of their own. Raising
                // the whole property again makes the bindings re-read texts such as ContainerText
                // and MappeText.
                OnPropertyChanged("Configuration");
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSaveConfiguration, AppResources.Ok);
            }
        }
    }
}
