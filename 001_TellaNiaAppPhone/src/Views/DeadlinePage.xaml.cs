using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeadlinePage : ContentPage
    {
        public DeadlinePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((DeadlineViewModel)this.BindingContext).OnAppearing();
        }

        void OnSearchClicked(object sender, System.EventArgs e)
        {
            ((DeadlineViewModel)this.BindingContext).Refresh();
        }
    }
}
