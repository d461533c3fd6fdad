/*
 * This is the view model for the upload list. It holds locally stored documents with their pages
 * and lets the user add a document from the camera or a file picker, append photo pages to the
 * selected one, delete one with its files, or open it in `UploadDetailPage`. New documents are
 * saved through `DocumentDataStore`, and their pages through `PageDataStore`, linked by
 * `DocumentId` and numbered from 1. `SelectedDocument` is the shared target of adding pages,
 * deleting and uploading, and it is set to each newly created document. Every handler catches
 * exceptions, logs them and shows an error alert.
 */
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Page = TellaNia.App.Phone.Models.Page;

namespace TellaNia.App.Phone.ViewModels
{
    public class UploadViewModel : BaseViewModel
    {
        /// <summary>
        /// Target of `FotoPlusCommand`, `DeleteCommand` and `UploadCommand`; those handlers read it
        /// without a null check, so a null target ends in their catch block.
        /// </summary>
        private Dokument selectedDocument;

        public Command LoadDocumentsCommand { get; }
        public Command FotoCommand { get; }
        public Command FotoPlusCommand { get; }
        public Command FileCommand { get; }
        public Command UploadCommand { get; }
        public Command DeleteCommand { get; }

        /// <summary>
        /// Public backing store of `Documents`; assigning it directly skips the change
        /// notification.
        /// </summary>
        public ObservableCollection<Dokument> documents { get; set; }
        public ObservableCollection<Dokument> Documents
        {
            get
            {
                return documents;
            }
            set
            {
                documents = value;
                OnPropertyChanged();
            }
        }
        public Dokument SelectedDocument
        {
            get => selectedDocument;
            set
            {
                selectedDocument = value;
                OnPropertyChanged();
            }
        }

        public UploadViewModel()
        {
            LoadDocumentsCommand = new Command(OnLoadDocumentsClicked);
            FotoCommand = new Command(OnFotoClicked);
            FotoPlusCommand = new Command(OnFotoPlusClicked);
            FileCommand = new Command(OnFileClicked);
            UploadCommand = new Command(OnUploadClicked);
            DeleteCommand = new Command(OnDeleteClicked);

            Title = AppResources.Upload;
            // Created here so `OnAppearing` and the add handlers can use it before any load has
            // run.
            Documents = new ObservableCollection<Dokument>();
        }

        /// <summary>
        /// Only marks the view busy when the list is empty; it loads nothing itself. `IsBusy` is
        /// cleared in the finally block of `OnLoadDocumentsClicked`.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            if (Documents.Count == 0)
            {
                IsBusy = true;
            }
        }

        /// <summary>
        /// Pages are fetched one document at a time. Each document is added to the list only after
        /// its page collection has been filled.
        /// </summary>
        private async void OnLoadDocumentsClicked()
        {
            IsBusy = true;
            try
            {
                // Clears the collection first, so a second load does not append duplicates.
                Documents.Clear();
                var items = await DocumentDataStore.GetDocumentsAsync();
                foreach (var item in items)
                {
                    var pages = await PageDataStore.GetPagesAsync(item.Id);

                    item.Pages = new ObservableCollection<Page>();
                    foreach (Page page in pages)
                    {
                        item.Pages.Add(page);
                    }
                    Documents.Add(item);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadDocument, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// After a confirming answer, the document record is deleted first. Then each page's file
        /// and page record are removed before the document leaves the list; a "No" answer changes
        /// nothing.
        /// </summary>
        private async void OnDeleteClicked(object obj)
        {
            try
            {
                bool answer = await Application.Current.MainPage.DisplayAlert(AppResources.Title, AppResources.QuestionDeleteDocument, AppResources.Yes, AppResources.No);

                if (answer == true)
                {
                    await DocumentDataStore.DeleteDocumentAsync(SelectedDocument.Id);

                    foreach (Page page in SelectedDocument.Pages)
                    {
                        File.Delete(page.Path);
                        await PageDataStore.DeletePageAsync(page.Id);
                    }

                    if (Documents.Contains(SelectedDocument))
                    {
                        Documents.Remove(SelectedDocument);
                    }

                    // Selects the first remaining document so follow-up commands have a target; an
                    // empty list leaves none selected.
                    if (Documents.Count > 0)
                    {
                        SelectedDocument = Documents[0];
                    }
                    else
                    {
                        SelectedDocument = null;
                    }
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorDeleteDocument, AppResources.Ok);
            }
        }

        /// <summary>
        /// A missing camera or unsupported photo capture shows an alert and returns before any
        /// document is created.
        /// </summary>
        private async void OnFotoClicked(object obj)
        {
            try
            {
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorNoCamera, AppResources.Ok);
                    return;
                }
                // Photos are also saved to the album in the "TellaNia" folder, so deleting the
                // page file later leaves the album copy.
                var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                    Directory = "TellaNia",
                    SaveToAlbum = true
                });

                if (photo != null)
                {
                    var item = new Dokument();
                    // The date is stored as text to the minute, without seconds.
                    item.Datum = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    item.Path = photo.Path;
                    item.Bezeichnung = Path.GetFileName(photo.Path);
                    item.Extension = Path.GetExtension(photo.Path);
                    
                    // The document is shown in the list before it is saved. `page.DocumentId` is
                    // read from `item.Id` only after `AddDocumentAsync` has run.
                    Documents.Add(item);
                    await DocumentDataStore.AddDocumentAsync(item);

                    var page = new Page();
                    page.DocumentId = item.Id;
                    // A photo document starts with a single page, number 1, that points at the
                    // same file as the document.
                    page.Number = 1;
                    page.Path = photo.Path;
                    await PageDataStore.AddPageAsync(page);
                    item.Pages = new ObservableCollection<Page>() { page };

                    SelectedDocument = item;
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorMakePicture, AppResources.Ok);
            }
        }

        /// <summary>
        /// Appends a photo as the next page of `SelectedDocument`. With two pages already present,
        /// the new page gets number 3.
        /// </summary>
        private async void OnFotoPlusClicked(object obj)
        {
            try
            {
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorNoCamera, AppResources.Ok);
                    return;
                }
                var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear,
                    Directory = "TellaNia",
                    SaveToAlbum = true
                });

                if (photo != null)
                {
                    var item = new Page();
                    item.DocumentId = SelectedDocument.Id;
                    item.Number = SelectedDocument.Pages.Count + 1;
                    item.Path = photo.Path;
                    await PageDataStore.AddPageAsync(item);
                    // The page is added to the in-memory collection only after it has been saved
                    // to `PageDataStore`.
                    SelectedDocument.Pages.Add(item);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorMakePicture, AppResources.Ok);
            }
            finally
            {
                // Raised whether or not a photo was taken, so bindings re-read `SelectedDocument`
                // and its pages.
                OnPropertyChanged(nameof(SelectedDocument));
            }
        }

        private async void OnFileClicked(object obj)
        {
            try
            {
                // Limits the picker to text, PDF and image types, using UTType names on iOS and
                // MIME types on Android.
                var customFileType = new FilePickerFileType(
                              new Dictionary<DevicePlatform, IEnumerable<string>>
                              {
                                  { DevicePlatform.iOS, new[] { "UTType.Text", "com.adobe.pdf", "public.image", "public.jpeg", "public.png" } },
                                  { DevicePlatform.Android, new[] { "text/plain", "application/pdf", "image/png", "image/jpg", "image/jpeg", "image/png" } },
                              });
                var result = await FilePicker.PickAsync(new PickOptions
                {
                    FileTypes = customFileType,
                    PickerTitle = AppResources.Title,
                });

                if (result != null)
                {
                    var item = new Dokument();
                    item.Datum = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                    item.Path = result.FullPath;
                    item.Bezeichnung = result.FileName;

                    item.Extension = Path.GetExtension(result.FileName);
                    
                    Documents.Add(item);
                    await DocumentDataStore.AddDocumentAsync(item);

                    var page = new Page();
                    page.DocumentId = item.Id;
                    page.Number = 1;
                    page.Path = result.FullPath;
                    // A page counts as an image unless the lower-cased file name ends in "pdf" or
                    // "txt". For example, "Scan.PDF" becomes a PDF page and "notes.txt" a text
                    // page.
                    page.IsImage = true;
                    if (result.FileName.ToLower().EndsWith("pdf"))
                    {
                        page.IsPdf = true;
                        page.IsImage = false;
                        page.IsText = false;
                    }
                    else if (result.FileName.ToLower().EndsWith("txt"))
                    {
                        page.IsText = true;
                        page.IsImage = false;
                        page.IsPdf = false;
                    }
                    await PageDataStore.AddPageAsync(page);
                    item.Pages = new ObservableCollection<Page>() { page };

                    SelectedDocument = item;
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadFile, AppResources.Ok);
            }
        }

        /// <summary>
        /// Builds a Shell route carrying the document `Id`; for `Id` 7 it is
        /// "UploadDetailPage?DocumentId=7", which fills `UploadDetailViewModel.DocumentId`.
        /// </summary>
        private async void OnUploadClicked(object obj)
        {
            try
            {
                await Shell.Current.GoToAsync($"{nameof(UploadDetailPage)}?{nameof(UploadDetailViewModel.DocumentId)}={SelectedDocument.Id}");
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorUploadDocument, AppResources.Ok);
            }
        }
    }
}
