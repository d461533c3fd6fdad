using System;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopicPopup : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        public TopicPopup()
        {
            InitializeComponent();
        }

        // The caller reads the topics from the view model when Dismissed is raised.
        void OnSaveClicked(object sender, EventArgs e)
        {
            Dismiss(null);
        }
    }
}
