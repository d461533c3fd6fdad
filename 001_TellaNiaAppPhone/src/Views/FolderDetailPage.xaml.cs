/*
 * Code-behind of the folder detail page that builds its XAML and forwards each appearance to the
 * FolderDetailViewModel held as BindingContext.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FolderDetailPage : ContentPage
    {
        public FolderDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((FolderDetailViewModel)BindingContext).OnAppearing();
        }
    }
}
