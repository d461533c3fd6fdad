using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StampPage : ContentPage
    {
        private bool popupShown;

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
            // Closing a popup (shown as a modal page) is no new visit, so nothing is reloaded.
            if (popupShown)
            {
                popupShown = false;
                return;
            }
            ((StampViewModel)BindingContext).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The popup's modal page is on the stack only once the push has run.
            Device.BeginInvokeOnMainThread(() => popupShown = Navigation.ModalStack.Count > 0);
        }
    }
}
