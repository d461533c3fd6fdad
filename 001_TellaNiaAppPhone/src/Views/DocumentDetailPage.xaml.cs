/*
 * Code-behind of the document detail page that builds its XAML and forwards each appearance to the
 * DocumentDetailViewModel held as BindingContext.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentDetailPage : ContentPage
    {
        public DocumentDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((DocumentDetailViewModel)BindingContext).OnAppearing();
        }
    }
}
