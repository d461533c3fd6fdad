/*
 * Code-behind of the container detail page that builds its XAML and forwards each appearance to
 * the ContainerDetailViewModel held as BindingContext.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContainerDetailPage : ContentPage
    {
        public ContainerDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((ContainerDetailViewModel)this.BindingContext).OnAppearing();
        }
    }
}
