/*
 * Searches documents, builds both a flat list and a tree of TreeViewNodes for display, and opens a
 * chosen document. SearchDocuments sends the search text, the date range as yyyyMMdd strings, both
 * toggles and a paging offset and count to the document service. Each call replaces Documents and
 * Nodes with new collections. CreateNode turns each returned node, with its children, into a tree
 * of group and document entries. LoadDocument fetches a document's metadata and file, stores the
 * file locally, and navigates to the detail page with its id, path and extension.
 */
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Services;
using System;
using Xamarin.Forms;
using System.IO;
using System.Collections.ObjectModel;
using TellaNia.App.Phone.Views;
using TellaNia.App.Phone.Views.Tree;

namespace TellaNia.App.Phone.ViewModels
{
    public class DocumentViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound search input; SearchDocuments sends only its Text.
        /// </summary>
        private Item searchText = new Item();
        private bool dateToggle = false;
        /// <summary>
        /// Starts true while dateToggle starts false; both are passed unchanged to the search call.
        /// </summary>
        private bool groupDateToggle = true;
        /// <summary>
        /// Both bounds start at construction time and are sent as date-only yyyyMMdd strings, not
        /// the yyyy-MM-dd format the event view models use.
        /// </summary>
        private DateTime vonDatum = DateTime.Now;
        private DateTime bisDatum = DateTime.Now;
        private ObservableCollection<Dokument> documents { get; set; }
        private ObservableCollection<TreeViewNode> nodes { get; set; }
        private bool documentsLoading = false;

        public Item SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        public bool DateToggle
        {
            get => dateToggle;
            set
            {
                dateToggle = value;
                OnPropertyChanged("DateToggle");
            }
        }

        public bool GroupDateToggle
        {
            get => groupDateToggle;
            set
            {
                groupDateToggle = value;
                OnPropertyChanged("GroupDateToggle");
            }
        }


        public DateTime VonDatum
        {
            get => vonDatum;
            set
            {
                vonDatum = value;
                OnPropertyChanged("VonDatum");
            }
        }

        public DateTime BisDatum
        {
            get => bisDatum;
            set
            {
                bisDatum = value;
                OnPropertyChanged("BisDatum");
            }
        }

        public ObservableCollection<Dokument> Documents
        {
            get => documents;
            set
            {
                documents = value;
                OnPropertyChanged("Documents");
            }
        }

        public bool DocumentsLoading
        {
            get => documentsLoading;
            set
            {
                documentsLoading = value;
                OnPropertyChanged("DocumentsLoading");
            }
        }

        public ObservableCollection<TreeViewNode> Nodes
        {
            get => nodes;
            set
            {
                nodes = value;
                OnPropertyChanged("Nodes");
            }
        }

        public DocumentViewModel()
        {
            Title = AppResources.Document;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// async void, so callers can neither await it nor see its errors. Every exception is
        /// caught here, logged and shown as an alert, and DocumentsLoading is reset in finally.
        /// </summary>
        public async void SearchDocuments(int offset, int count)
        {
            try
            {
                DocumentsLoading = true;
                // New collection instances are assigned instead of clearing the old ones, so the
                // setters raise change notifications and the views rebind. A failed search leaves
                // both collections empty.
                Documents = new ObservableCollection<Dokument>();
                Nodes = new ObservableCollection<TreeViewNode>();
                var result = (await DocumentService.SearchDocumentAsync(SearchText.Text, VonDatum.ToString("yyyyMMdd"), BisDatum.ToString("yyyyMMdd"), DateToggle, GroupDateToggle, offset, count));
                // Only top-level result nodes go into Documents here. Their descendants reach the
                // tree through CreateNode but never the flat list.
                foreach (var node in result.Nodes)
                {
                    Documents.Add(node.Dokument);
                    Nodes.Add(CreateNode(node));
                }
            }
            catch (Exception exception)
            {
                await LogDataStore.AddLogAsync(new Log(exception));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSearchDocument, AppResources.Ok);
            }
            finally
            {
                DocumentsLoading = false;
            }
        }

        /// <summary>
        /// Builds one TreeViewNode, then recurses into node.Nodes, passing the new node as parent
        /// so that each child adds itself to its parent's Children. A node whose Group is null or
        /// empty becomes a document entry; any other node becomes a group entry labelled with the
        /// group text. For example, a group "A" with two document children gives one node labelled
        /// A whose Children holds two document nodes. Only the top-level call, made without a
        /// parent, uses the returned node.
        /// </summary>
        private TreeViewNode CreateNode(Node node, TreeViewNode parent = null)
        {
            var group = node.Group;
            var document = node.Dokument;
            var treeNode = new TreeViewNode();
            if (string.IsNullOrEmpty(group))
            {
                // document
                treeNode.BindingContext = document;
                treeNode.Content = new Label { Text = document.Bezeichnung, TextColor = Color.Black, InputTransparent = true, VerticalOptions = LayoutOptions.Center };
                // The document's extension serves as the icon key; group nodes use the fixed key
                // "txt".
                treeNode.Icon = document.Extension;
                // The template creates the expand button with this tree node as its binding
                // context.
                treeNode.ExpandButtonTemplate = new DataTemplate(() => new ExpandButtonContent { BindingContext = treeNode });


            }
            else
            {
                // group
                treeNode.BindingContext = group;
                treeNode.Content = new Label { Text = group, TextColor = Color.Black, InputTransparent = true, VerticalOptions = LayoutOptions.Center };
                treeNode.Icon = "txt";
                treeNode.ExpandButtonTemplate = new DataTemplate(() => new ExpandButtonContent { BindingContext = treeNode });
            }
            if (parent != null)
                parent.Children.Add(treeNode);
            foreach (var node2 in node.Nodes)
            {
                CreateNode(node2, treeNode);
            }
            return treeNode;
        }

        public async void LoadDocument(int documentId)
        {
            IsBusy = true;
            try
            {
                var document = await DocumentService.GetDocumentAsync(documentId);
                // If the document or its file content comes back null, the method ends without
                // navigating and without an alert, and IsBusy is still reset.
                if (document != null)
                {
                    var fileContent = await DocumentService.GetDocumentFileAsync(document.Id);
                    if (fileContent != null)
                    {
                        // The stored document returned here supplies the Path that is passed as
                        // Uri to the detail page, which reads text files from that path.
                        document = await DocumentDataStore.WriteDocumentFileAsync(fileContent, document);
                        // Init and push to new navigation page
                        await Shell.Current.GoToAsync($"{nameof(DocumentDetailPage)}?{nameof(DocumentDetailViewModel.Id)}={document.Id}&{nameof(DocumentDetailViewModel.Uri)}={document.Path}&{nameof(DocumentDetailViewModel.Extension)}={document.Extension}");
                    }
                }
            }
            catch (Exception exception)
            {
                await LogDataStore.AddLogAsync(new Log(exception));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadDocument, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
