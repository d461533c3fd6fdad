/*
 * Code-behind of the event page. On each appearance it notifies the EventViewModel, then awaits
 * its filter check and refreshes the list when that check returns true. The filter button opens
 * FilterPage, and the search button refreshes.
 */
using System;
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPage : ContentPage
    {
        public EventPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ((EventViewModel)this.BindingContext).OnAppearing();
            // The list follows a container scope changed on the filter page.
            if (await ((EventViewModel)this.BindingContext).ShowFilterAsync())
                ((EventViewModel)this.BindingContext).Refresh();
        }

        /// <summary>
        /// Returning from the filter page triggers OnAppearing again, which performs the filter
        /// check.
        /// </summary>
        async void OnFilterClicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync(nameof(FilterPage));
        }

        /// <summary>
        /// The search button and a changed filter both end in the same Refresh call.
        /// </summary>
        void OnSearchClicked(object sender, EventArgs e)
        {
            ((EventViewModel)this.BindingContext).Refresh();
        }
    }
}
