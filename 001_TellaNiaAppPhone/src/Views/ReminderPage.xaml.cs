/*
 * Code-behind of the reminder page. On each appearance it notifies the ReminderViewModel, then
 * awaits its filter check and refreshes the list when that check returns true. The filter button
 * opens FilterPage, and the search button refreshes.
 */
using System;
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReminderPage : ContentPage
    {
        public ReminderPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ((ReminderViewModel)this.BindingContext).OnAppearing();
            // The list follows a container scope changed on the filter page.
            if (await ((ReminderViewModel)this.BindingContext).ShowFilterAsync())
                ((ReminderViewModel)this.BindingContext).Refresh();
        }

        /// <summary>
        /// Coming back from the filter page raises OnAppearing again, which performs the filter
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
            ((ReminderViewModel)this.BindingContext).Refresh();
        }
    }
}
