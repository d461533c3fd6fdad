/*
 * Popup with a single OK button that closes it with a null result.
 */
using System;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StampPopup : Xamarin.CommunityToolkit.UI.Views.Popup
    {
        public StampPopup()
        {
            InitializeComponent();
        }

        void OnOkClicked(object sender, EventArgs e)
        {
            Dismiss(null);
        }
    }
}
