/*
 * Code-behind of the dashboard page that builds its XAML and forwards each appearance to the
 * DashboardViewModel held as BindingContext.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        public DashboardPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((DashboardViewModel)this.BindingContext).OnAppearing();
        }
    }
}
