/*
 * Shows one downloaded document by picking a viewer from its file extension. Shell navigation
 * fills Id, Uri and Extension through the query attributes. Each time the page appears,
 * LoadDocument clears all viewer flags and then raises one of them for a known extension, reading
 * the whole file into Text for the text types. The stamp command passes the same Id on to the
 * stamp page.
 */
using System;
using Xamarin.Forms;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Services;
using TellaNia.App.Phone.Views;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Each query key equals its property name, so navigating with Id, Uri and Extension in the
    /// query string sets these three properties, which LoadDocument then reads.
    /// </summary>
    [QueryProperty(nameof(Id), nameof(Id))]
    [QueryProperty(nameof(Uri), nameof(Uri))]
    [QueryProperty(nameof(Extension), nameof(Extension))]
    public class DocumentDetailViewModel : BaseViewModel
    {
        private int id;
        private string uri;
        private string extension;
        private bool htmlViewer;
        private bool imageViewer;
        private bool pdfViewer;
        private bool textViewer;
        private string text;

        public Command StampDocumentCommand { get; }

        public int Id
        {
            get => id;
            set
            {
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Uri
        {
            get => uri;
            set
            {
                uri = value;
                OnPropertyChanged(nameof(Uri));
            }
        }

        public string Extension
        {
            get => extension;
            set
            {
                extension = value;
                OnPropertyChanged(nameof(Extension));
            }
        }

        public bool HtmlViewer
        {
            get => htmlViewer;
            set
            {
                htmlViewer = value;
                OnPropertyChanged(nameof(HtmlViewer));
            }
        }

        public bool ImageViewer
        {
            get => imageViewer;
            set
            {
                imageViewer = value;
                OnPropertyChanged(nameof(ImageViewer));
            }
        }

        public bool PdfViewer
        {
            get => pdfViewer;
            set
            {
                pdfViewer = value;
                OnPropertyChanged(nameof(PdfViewer));
            }
        }

        public bool TextViewer
        {
            get => textViewer;
            set
            {
                textViewer = value;
                OnPropertyChanged(nameof(TextViewer));
            }
        }

        public string Text
        {
            get => text;
            set
            {
                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public DocumentDetailViewModel()
        {
            StampDocumentCommand = new Command(OnStampDocument);
            Title = AppResources.Document;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            LoadDocument();
        }

        async void OnStampDocument()
        {
            // Sends the current Id as the DocumentId query value of the stamp page route.
            await Shell.Current.GoToAsync($"{nameof(StampPage)}?{nameof(StampPage.DocumentId)}={Id}");
        }

        public void LoadDocument()
        {
            IsBusy = true;
            try
            {
                // All four flags are cleared first so that a viewer shown before is hidden. An
                // extension that matches no branch leaves every viewer off and Text unchanged.
                PdfViewer = false;
                HtmlViewer = false;
                ImageViewer = false;
                TextViewer = false;
                // The extension is lower-cased before comparing, so "PDF" and "pdf" both pick the
                // PDF viewer. A null Extension throws here and ends in the catch block, which logs
                // it and shows the load error.
                if (Extension.ToLower().Equals("pdf"))
                {
                    PdfViewer = true;
                }
                else if (Extension.ToLower().Equals("html"))
                {
                    HtmlViewer = true;
                }
                else if (Extension.ToLower().Equals("jpeg") || Extension.ToLower().Equals("jpg"))
                {
                    // jpeg and jpg, and png in the next branch, all use the same image viewer.
                    ImageViewer = true;
                }
                else if (Extension.ToLower().Equals("png"))
                {
                    ImageViewer = true;
                }
                else if (Extension.ToLower().Equals("msg"))
                {
                    TextViewer = true;
                    // Reads the whole file at Uri synchronously as text, treating Uri as a local
                    // file path. The eml, xml and txt branches repeat the same read.
                    Text = System.IO.File.ReadAllText(Uri);
                }
                else if (Extension.ToLower().Equals("eml"))
                {
                    TextViewer = true;
                    Text = System.IO.File.ReadAllText(Uri);
                }
                else if (Extension.ToLower().Equals("xml"))
                {
                    TextViewer = true;
                    Text = System.IO.File.ReadAllText(Uri);
                }
                else if (Extension.ToLower().Equals("txt"))
                {
                    TextViewer = true;
                    Text = System.IO.File.ReadAllText(Uri);
                }
            }
            catch (Exception exception)
            {
                // These two calls are not awaited, so the finally block clears IsBusy before the
                // log write and the alert have finished.
                LogDataStore.AddLogAsync(new Log(exception));
                Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadDocument, AppResources.Ok);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
