using TellaNia.App.Phone.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadDetailPage : ContentPage
    {
        private bool popupShown;

        public UploadDetailPage()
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
            ((UploadDetailViewModel)BindingContext).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The popup's modal page is on the stack only once the push has run.
            Device.BeginInvokeOnMainThread(() => popupShown = Navigation.ModalStack.Count > 0);
        }

        void OnTopicFocused(object sender, FocusEventArgs e)
        {
            ((UploadDetailViewModel)BindingContext).TopicFocusedCommand.Execute(e);
        }

        void OnSearchContainer(object sender, EventArgs e)
        {
            ((UploadDetailViewModel)BindingContext).SearchContainer();
        }

        void OnSearchFolder(object sender, EventArgs e)
        {
            ((UploadDetailViewModel)BindingContext).SearchFolder();
        }
    }
}
