/*
 * Code-behind of the upload detail page. It forwards appearance to the UploadDetailViewModel,
 * routes focus on the topic field to its command, and routes the container and folder search
 * events to the matching methods.
 */
using TellaNia.App.Phone.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadDetailPage : ContentPage
    {
        public UploadDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((UploadDetailViewModel)BindingContext).OnAppearing();
        }

        /// <summary>
        /// The FocusEventArgs is passed on unchanged as the command parameter.
        /// </summary>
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
