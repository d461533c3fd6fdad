/*
 * Code-behind of the container page that builds its XAML and hands each appearance to the
 * ContainerViewModel set as BindingContext.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContainerPage : ContentPage
    {
        public ContainerPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((ContainerViewModel)this.BindingContext).OnAppearing();
        }
    }
}
