/*
 * Code-behind of the workflow task page: appearing runs the view model's OnAppearing, and a tapped
 * action's Id goes to WorkflowTaskCommand.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkflowTaskPage : ContentPage
    {
        public WorkflowTaskPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((WorkflowTaskViewModel)this.BindingContext).OnAppearing();
        }

        void OnActionTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not a Models.Action do nothing.
            if (e.Item is Models.Action action)
            {
                ((WorkflowTaskViewModel)this.BindingContext).WorkflowTaskCommand(action.Id);
            }
        }
    }
}
