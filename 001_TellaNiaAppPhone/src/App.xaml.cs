/*
 * Sets the app's UI culture to German through the toolkit's localization manager and keeps the
 * generated resource class's culture in step with it. It then registers the data stores and
 * services with Xamarin.Forms' DependencyService, before AppShell is constructed. Finally it makes
 * AppShell the main page. The lifecycle overrides add no behaviour.
 */
using TellaNia.App.Phone.Biometric;
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Services;
using System.Globalization;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IBiometricAuthenticationService = TellaNia.App.Phone.Biometric.IBiometricAuthenticationService;
using DeviceDataStore = TellaNia.App.Phone.Datastore.DeviceDataStore;

namespace TellaNia.App.Phone
{
    public partial class App : Application
    {
        public App()
        {
            // The handler is attached before the culture is assigned below, so that assignment
            // also reaches AppResources.Culture; attaching it later would leave the resources on
            // the old culture.
            LocalizationResourceManager.Current.PropertyChanged += (sender, e) => TellaNia.App.Phone.Resources.AppResources.Culture = LocalizationResourceManager.Current.CurrentCulture;
            LocalizationResourceManager.Current.Init(TellaNia.App.Phone.Resources.AppResources.ResourceManager);
            // The culture is fixed to de-DE whatever the device locale is.
            LocalizationResourceManager.Current.CurrentCulture = new CultureInfo("de-DE");

            this.InitializeComponent();

            // Each type is registered once, with no instance created here.
            DependencyService.Register<LogDataStore>();
            DependencyService.Register<TempDataStore>();
            DependencyService.Register<DeviceDataStore>();
            DependencyService.Register<ConfigurationDataStore>();
            DependencyService.Register<DocumentDataStore>();
            DependencyService.Register<PageDataStore>();
            DependencyService.Register<WorkflowDataStore>();

            DependencyService.Register<IBiometricAuthenticationService>();
            DependencyService.Register<IBarcodeService>();
            DependencyService.Register<INetworkInfoService>();
            DependencyService.Register<IdentificationService>();
            DependencyService.Register<PermissionService>();
            DependencyService.Register<ContainerService>();
            DependencyService.Register<MappeService>();
            DependencyService.Register<DocumentService>();
            DependencyService.Register<WorkflowService>();
            DependencyService.Register<HistoryService>();
            DependencyService.Register<EventService>();
            DependencyService.Register<InfoService>();

            // Phone, tablet and every other idiom all get the same AppShell.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                MainPage = new AppShell();
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                MainPage = new AppShell();
            }
            else
            {
                MainPage = new AppShell();
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
