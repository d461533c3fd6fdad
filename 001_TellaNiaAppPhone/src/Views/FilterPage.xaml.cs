/*
 * Code-behind of the filter page that builds its XAML and forwards each appearance to the
 * FilterViewModel set as its BindingContext.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPage : ContentPage
    {
        public FilterPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((FilterViewModel)this.BindingContext).OnAppearing();
        }
    }
}
