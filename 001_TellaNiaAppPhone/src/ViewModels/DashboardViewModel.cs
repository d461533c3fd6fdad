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
                name = Uri.UnescapeDataString(value ?? "");
                Title = name;
                OnPropertyChanged("Name");
            }
        }
    }
}
