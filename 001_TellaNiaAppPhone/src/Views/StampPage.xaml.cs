/*
 * Code-behind of the stamp page that builds its XAML, forwards each appearance to StampViewModel,
 * and reads DocumentId through to that view model without storing it.
 */
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StampPage : ContentPage
    {
        /// <summary>
        /// Names the route parameter; Shell sets it on the StampViewModel.
        /// </summary>
        public int DocumentId => ((StampViewModel)BindingContext).DocumentId;

        public StampPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((StampViewModel)BindingContext).OnAppearing();
        }
    }
}
