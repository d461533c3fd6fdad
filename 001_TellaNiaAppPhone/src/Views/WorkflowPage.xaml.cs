/*
 * Code-behind of the workflow list page: appearing, the detail button and the refresh button each
 * forward to the WorkflowViewModel in the binding context.
 */
using System;
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkflowPage : ContentPage
    {
        public WorkflowPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((WorkflowViewModel)this.BindingContext).OnAppearing();
        }

        /// <summary>
        /// The page passes no item of its own; the view model decides what is opened.
        /// </summary>
        void OnDetailClicked(object sender, EventArgs e)
        {
            ((WorkflowViewModel)this.BindingContext).OnSelectWorkflowTapped();
        }

        /// <summary>
        /// The bound refresh view loads the list when IsBusy turns true.
        /// </summary>
        void OnRefreshClicked(object sender, EventArgs e)
        {
            ((WorkflowViewModel)this.BindingContext).IsBusy = true;
        }
    }
}
