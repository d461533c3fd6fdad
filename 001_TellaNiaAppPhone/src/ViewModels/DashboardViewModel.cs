using System;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Start page after login; the greeting arrives as the Name query parameter.
    /// </summary>
    [QueryProperty(nameof(Name), nameof(Name))]
    public class DashboardViewModel : BaseViewModel
    {
        private string name = "";

        public string Name
        {
            get => name;
            set
            {
                // Shell clears the value when the flyout opens the page again without a query.
                if (value == null)
                    return;
                name = Uri.UnescapeDataString(value);
                Title = name;
                OnPropertyChanged("Name");
            }
        }
    }
}
