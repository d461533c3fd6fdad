/*
 * Code-behind of the workflow filter page. When the page appears, it notes the id of the
 * description the workflow data store returns and then lets the view model load. When it
 * disappears, it saves the filter, and a description picked in the picker reloads the workflow
 * states. restoredDescriptionId is the state that OnAppearing and OnDescriptionChanged share.
 */
using System;
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkflowFilterPage : ContentPage
    {
        /// <summary>
        /// -1 means no restore is pending; it also stays -1 when the store returns no description.
        /// </summary>
        private int restoredDescriptionId = -1;

        public WorkflowFilterPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var description = DependencyService.Get<IWorkflowDataStore>().GetWorkflowDesc();
            restoredDescriptionId = description != null ? description.Id : -1;
            ((WorkflowFilterViewModel)this.BindingContext).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((WorkflowFilterViewModel)this.BindingContext).SaveFilter();
        }

        /// <summary>
        /// A picked description loads its states; the restore of the saved one on appearing does
        /// not, since OnAppearing loads the states already.
        /// </summary>
        void OnDescriptionChanged(object sender, EventArgs e)
        {
            if ((sender as Picker).SelectedItem is WorkflowDesc description)
            {
                if (description.Id == restoredDescriptionId)
                {
                    // Cleared so only the first change to that id is skipped; a later pick of the
                    // same description loads its states.
                    restoredDescriptionId = -1;
                    return;
                }
                ((WorkflowFilterViewModel)this.BindingContext).LoadWorkflowStates();
            }
        }
    }
}
