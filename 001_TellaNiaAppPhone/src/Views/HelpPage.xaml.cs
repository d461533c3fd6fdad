/*
 * Shows nine expandable help sections, each with a header label, and highlights the label of every
 * open section in white on blue. When the page appears it asks the bound view model for a help id
 * and opens that section; the tap handler then recolours all nine headers.
 */
using TellaNia.App.Phone.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {
        public HelpPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // BindingContext must be a HelpViewModel or the casts throw, and its OnAppearing runs
            // before HelpId is read.
            base.OnAppearing();
            ((HelpViewModel)this.BindingContext).OnAppearing();

            int helpId = ((HelpViewModel)this.BindingContext).HelpId;

            // An id of zero or below opens nothing, while 3 opens ExpanderHelpId3 and highlights
            // LabelHelpId3.
            if (helpId > 0)
            {
                Xamarin.CommunityToolkit.UI.Views.Expander expander = 
                    this.FindByName("ExpanderHelpId" + helpId.ToString()) as Xamarin.CommunityToolkit.UI.Views.Expander;

                Label label = this.FindByName("LabelHelpId" + helpId.ToString()) as Label;

                expander.IsExpanded = true;
                label.TextColor = Color.White;
                label.BackgroundColor = Color.FromHex("2196F3");
            }
        }

        void OnExpanderTapped(object sender, EventArgs e)
        {
            // Every section is checked, not only the tapped one, so a header whose expander closed
            // goes back to black on white; names 1 to 9 must all exist in the XAML.
            for (int i = 1; i <= 9; i++)
            {
                Xamarin.CommunityToolkit.UI.Views.Expander expander =
                    this.FindByName("ExpanderHelpId" + i.ToString()) as Xamarin.CommunityToolkit.UI.Views.Expander;

                Label label = this.FindByName("LabelHelpId" + i.ToString()) as Label;

                if (expander.IsExpanded)
                {
                    label.TextColor = Color.White;
                    label.BackgroundColor = Color.FromHex("2196F3");
                }
                else
                {
                    label.TextColor = Color.Black;
                    label.BackgroundColor = Color.White;
                }
            }
        }
    }
}
