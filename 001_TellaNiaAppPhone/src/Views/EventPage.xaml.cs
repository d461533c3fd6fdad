using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPage : ContentPage
    {
        public EventPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((EventViewModel)this.BindingContext).OnAppearing();
        }

        void OnSearchClicked(object sender, System.EventArgs e)
        {
            ((EventViewModel)this.BindingContext).Refresh();
        }
    }
}
