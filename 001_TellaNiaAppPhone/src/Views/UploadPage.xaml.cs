/*
 * Code-behind of the upload page: each time it appears it runs its view model's OnAppearing, so
 * the binding context must already be an UploadViewModel.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadPage : ContentPage
    {
        public UploadPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((UploadViewModel)BindingContext).OnAppearing();
        }
    }
}
