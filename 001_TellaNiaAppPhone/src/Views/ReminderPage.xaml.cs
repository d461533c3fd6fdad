using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReminderPage : ContentPage
    {
        public ReminderPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((ReminderViewModel)this.BindingContext).OnAppearing();
        }

        void OnSearchClicked(object sender, System.EventArgs e)
        {
            ((ReminderViewModel)this.BindingContext).Refresh();
        }
    }
}
