/*
 * When the page appears, it loads the folder named by MappeId and then that folder's document
 * tree, flattening the tree into Documents. Picking a document clears the selection, fetches the
 * document and its file, writes the file through DocumentDataStore and opens the detail page with
 * the returned id, path and extension in the query. Save sends the edited folder through
 * PutMappeAsync. Each failure is logged and shown in an alert.
 */
using System;
using System.Collections.ObjectModel;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Views;
using Xamarin.Forms;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Shows the folder given by the MappeId query parameter with its documents, opens a document
    /// as the document search does and saves changes to the folder.
    /// </summary>
    [QueryProperty(nameof(MappeId), nameof(MappeId))]
    public class FolderDetailViewModel : BaseViewModel
    {
        private Mappe folder;
        private Dokument selectedDocument;

        public int MappeId { get; set; }
        public Command SaveCommand { get; }
        public Command OpenDocumentCommand { get; }
        public ObservableCollection<Dokument> Documents { get; }

        public Mappe Folder { get => folder; set { folder = value; OnPropertyChanged("Folder"); } }
        public Dokument SelectedDocument { get => selectedDocument; set { selectedDocument = value; OnPropertyChanged("SelectedDocument"); } }

        public FolderDetailViewModel()
        {
            Title = AppResources.Folder;
            Documents = new ObservableCollection<Dokument>();
            SaveCommand = new Command(OnSaveClicked);
            OpenDocumentCommand = new Command(OnOpenDocument);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            LoadFolder();
        }

        private async void LoadFolder()
        {
            IsBusy = true;
            try
            {
                // The folder is fetched first. If that call throws, the document list is neither
                // cleared nor reloaded.
                Folder = await MappeService.GetMappeAsync(MappeId, true);
                // Clearing before adding stops the list from doubling each time the page appears.
                Documents.Clear();
                AddDocuments(await DocumentService.SearchDocumentAsync(MappeId, true));
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadFolder, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Lists the documents of the tree, groups left out.
        /// </summary>
        private void AddDocuments(Node node)
        {
            // A null tree, for example one with no result, adds nothing.
            if (node == null)
                return;
            // The walk is recursive and depth first, and each node adds its document before its
            // children, so the list keeps the tree's order. A node with a non-empty Group adds
            // nothing itself, but its children are still walked. Example: root → [document A,
            // group B → [document C]] gives A, C.
            if (string.IsNullOrEmpty(node.Group) && node.Dokument != null)
                Documents.Add(node.Dokument);
            foreach (var child in node.Nodes)
            {
                AddDocuments(child);
            }
        }

        /// <summary>
        /// Same flow as DocumentViewModel.LoadDocument: file downloaded, stored, detail page opened.
        /// </summary>
        private async void OnOpenDocument(object obj)
        {
            if (SelectedDocument == null)
                return;
            // The id is copied first because the selection is cleared next, which lets the same
            // row be picked again.
            int id = SelectedDocument.Id;
            SelectedDocument = null;
            try
            {
                var document = await DocumentService.GetDocumentAsync(id);
                // A null document or null file content ends the flow without any alert or
                // navigation.
                if (document != null)
                {
                    var fileContent = await DocumentService.GetDocumentFileAsync(document.Id);
                    if (fileContent != null)
                    {
                        // The query below is built from the Dokument the store returns, so its Id
                        // and Path are the values given back by the store.
                        document = await DocumentDataStore.WriteDocumentFileAsync(fileContent, document);
                        // Example: Id 7, Path p and Extension pdf give
                        // "DocumentDetailPage?Id=7&Uri=p&Extension=pdf".
                        await Shell.Current.GoToAsync($"{nameof(DocumentDetailPage)}?{nameof(DocumentDetailViewModel.Id)}={document.Id}&{nameof(DocumentDetailViewModel.Uri)}={document.Path}&{nameof(DocumentDetailViewModel.Extension)}={document.Extension}");
                    }
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadDocument, AppResources.Ok);
            }
        }

        private async void OnSaveClicked(object obj)
        {
            // Save does nothing until a folder has been loaded.
            if (Folder == null)
                return;
            try
            {
                // On false, no message is shown and the edits stay in the form.
                if (await MappeService.PutMappeAsync(Folder))
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Message, AppResources.MessageFolderSaved, AppResources.Ok);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSaveFolder, AppResources.Ok);
            }
        }
    }
}
