/*
 * Code-behind of the configuration page that builds its XAML and forwards each appearance to the
 * ConfigurationViewModel set as its BindingContext.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurationPage : ContentPage
    {
        public ConfigurationPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((ConfigurationViewModel)this.BindingContext).OnAppearing();
        }
    }
}
