// Stand-in for Xamarin.CommunityToolkit (not served by any registry here): LocalizationResourceManager and XCT.Init.
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Xamarin.CommunityToolkit.Helpers
{
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        private ResourceManager resourceManager;
        private CultureInfo currentCulture = CultureInfo.CurrentUICulture;

        public event PropertyChangedEventHandler PropertyChanged;

        public void Init(ResourceManager resource)
        {
            resourceManager = resource;
            Invalidate();
        }

        public CultureInfo CurrentCulture
        {
            get => currentCulture;
            set
            {
                currentCulture = value;
                Invalidate();
            }
        }

        // Bound by the Translate markup as "[Key]": the text of the key in the current culture.
        public string this[string key] => resourceManager?.GetString(key, currentCulture);

        // A null property name tells every binding on this object (indexer included) to read again.
        public void Invalidate() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }

    public static class XCT
    {
        // Touching this type loads the toolkit assembly, so its XAML namespace resolves.
        public static void Init()
        {
        }
    }
}
