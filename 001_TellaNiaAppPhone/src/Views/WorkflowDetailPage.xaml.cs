/*
 * Code-behind of the workflow detail page. Each time the page appears it runs the view model's
 * OnAppearing, and tapping an entry of the action list passes that action's Id to
 * WorkflowTaskCommand.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkflowDetailPage : ContentPage
    {
        public WorkflowDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((WorkflowDetailViewModel)this.BindingContext).OnAppearing();
        }

        void OnActionTapped(object sender, ItemTappedEventArgs e)
        {
            // Items that are not a Models.Action are ignored.
            if (e.Item is Models.Action action)
            {
                ((WorkflowDetailViewModel)this.BindingContext).WorkflowTaskCommand(action.Id);
            }
        }
    }
}
