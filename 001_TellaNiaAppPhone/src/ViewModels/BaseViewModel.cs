/*
 * Base class of the view models. Each service and store property looks up the registered
 * implementation when it is read, so no view model keeps an instance in a field. Bound properties
 * raise PropertyChanged through OnPropertyChanged, which takes the caller's name by default.
 * ShowFilterAsync reads the stored configuration to pick the filter icon and to report whether the
 * container scope has changed. On the first call after construction it only records the scope.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using TellaNia.App.Phone.Biometric;
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Services;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Gives the view models the stores and services, resolved through the DependencyService on
    /// each use, and the title, busy flag and filter image of their page.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every read calls DependencyService.Get, so an implementation must be registered for each
        /// of these types before the property is first read.
        /// </summary>
        public IConfigurationDataStore<Configuration> ConfigurationDataStore => DependencyService.Get<IConfigurationDataStore<Configuration>>();
        public ILogDataStore<Log> LogDataStore => DependencyService.Get<ILogDataStore<Log>>();
        public ITempDataStore TempDataStore => DependencyService.Get<ITempDataStore>();
        public IDocumentDataStore<Dokument> DocumentDataStore => DependencyService.Get<IDocumentDataStore<Dokument>>();
        public IPageDataStore<Models.Page> PageDataStore => DependencyService.Get<IPageDataStore<Models.Page>>();
        public IWorkflowDataStore WorkflowDataStore => DependencyService.Get<IWorkflowDataStore>();

        public IIdentificationService<User> IdentificationService => DependencyService.Get<IIdentificationService<User>>();
        public IPermissionService<Permissions> IPermissionService => DependencyService.Get<IPermissionService<Permissions>>();
        public IBiometricAuthenticationService BiometricService => DependencyService.Get<IBiometricAuthenticationService>();
        public IBarcodeService BarcodeService => DependencyService.Get<IBarcodeService>();
        public IContainerService<Models.Container> ContainerService => DependencyService.Get<IContainerService<Models.Container>>();
        public IMappeService<Mappe> MappeService => DependencyService.Get<IMappeService<Mappe>>();
        public IDocumentService<Dokument> DocumentService => DependencyService.Get<IDocumentService<Dokument>>();
        public IWorkflowService<Workflow> WorkflowService => DependencyService.Get<IWorkflowService<Workflow>>();
        public IHistoryService<History> HistoryService => DependencyService.Get<IHistoryService<History>>();
        public IEventService<Event> EventService => DependencyService.Get<IEventService<Event>>();
        public IInfoService<Info> InfoService => DependencyService.Get<IInfoService<Info>>();

        private bool isBusy = false;
        public bool IsBusy { get => isBusy; set { isBusy = value; OnPropertyChanged(); } }

        private string title = string.Empty;
        public string Title { get => title; set { title = value; OnPropertyChanged(); } }

        private ImageSource filterImage;
        public ImageSource FilterImage { get => filterImage; set { filterImage = value; OnPropertyChanged(); } }

        /// <summary>
        /// -1 marks that ShowFilterAsync has not run yet, so its first call never reports a change.
        /// </summary>
        private int filterContainerId = -1;

        /// <summary>
        /// The page calls this when it appears. Subclasses override it to load their data, and the
        /// base version does nothing.
        /// </summary>
        public virtual void OnAppearing()
        {
        }

        /// <summary>
        /// Shows in FilterImage whether a search filter is stored, and tells whether its container
        /// scope changed since the last call, so a loaded list can follow it.
        /// </summary>
        public async Task<bool> ShowFilterAsync()
        {
            FilterImage = ImageSource.FromFile(ConfigurationDataStore.ContainsFilter() ? "filter_fill.png" : "filter.png");
            int scope = (await ConfigurationDataStore.GetConfigurationAsync()).ContainerId;
            // Example: a first call with scope 5 returns false and stores 5. A later call with
            // scope 5 returns false again, while one with scope 0 (after the filter is cleared)
            // returns true.
            bool changed = filterContainerId >= 0 && filterContainerId != scope;
            filterContainerId = scope;
            return changed;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so a setter can call
        /// OnPropertyChanged() with no argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
