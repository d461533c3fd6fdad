using System;
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeadlinePage : ContentPage
    {
        private int containerId = -1;

        public DeadlinePage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The filter icon shows whether a container or folder scope is stored.
            var store = DependencyService.Get<IConfigurationDataStore<Configuration>>();
            ((DeadlineViewModel)this.BindingContext).FilterImage = ImageSource.FromFile(store.ContainsFilter() ? "filter_fill.png" : "filter.png");
            ((DeadlineViewModel)this.BindingContext).OnAppearing();
            // The list follows a container scope changed on the filter page.
            int scope = (await store.GetConfigurationAsync()).ContainerId;
            if (containerId >= 0 && containerId != scope)
                ((DeadlineViewModel)this.BindingContext).Refresh();
            containerId = scope;
        }

        async void OnFilterClicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync(nameof(FilterPage));
        }

        void OnSearchClicked(object sender, EventArgs e)
        {
            ((DeadlineViewModel)this.BindingContext).Refresh();
        }
    }
}
