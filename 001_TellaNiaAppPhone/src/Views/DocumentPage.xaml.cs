/*
 * Code-behind of the document page. It starts the view model's filter check and appearance
 * handling, opens FilterPage from the filter button, and runs a document search from the search
 * button. A tapped tree leaf that carries a Dokument loads that document by its Id.
 */
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.ViewModels;
using TellaNia.App.Phone.Views.Tree;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentPage : ContentPage
    {
        public DocumentPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The task from ShowFilterAsync is discarded, so the view model's OnAppearing runs without
        /// waiting for it, and no refresh follows as on the deadline page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The filter icon shows whether a container or folder scope is stored.
            _ = ((DocumentViewModel)BindingContext).ShowFilterAsync();
            ((DocumentViewModel)BindingContext).OnAppearing();
        }

        async void OnFilterClicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync(nameof(FilterPage));
        }

        void OnSearchClicked(object sender, EventArgs e)
        {
            ((DocumentViewModel)BindingContext).SearchDocuments(0, 100);
        }

        /// <summary>
        /// Nodes whose BindingContext is not a Dokument are ignored.
        /// </summary>
        void OnNodeTapped(object sender, TreeViewNode node)
        {
            if (node.BindingContext is Dokument document)
                ((DocumentViewModel)BindingContext).LoadDocument(document.Id);
        }
    }
}
