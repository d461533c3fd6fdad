/*
 * Code-behind of the about page that builds the XAML content and passes each appearance on to the
 * AboutViewModel held as BindingContext.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((AboutViewModel)this.BindingContext).OnAppearing();
        }
    }
}
