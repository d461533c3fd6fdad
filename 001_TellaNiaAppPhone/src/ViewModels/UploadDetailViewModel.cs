/*
 * This is the view model for the upload detail screen. Shell passes `DocumentId` in the query
 * string, and `OnAppearing` then loads the user's "D" rights from `TempDataStore` and the stored
 * document with its pages. The user picks a right, a topic, a container and a folder. Picked
 * search results are routed by `SelectedItem` into the container or folder slot according to their
 * `Type`. Archiving builds an `Archiv` from those choices and sends it with the document through
 * `DocumentService`; it can also delete the local document, page files and page records, and then
 * navigates back. Every handler logs a caught exception through `LogDataStore` and shows an error
 * alert.
 */
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Services;
using TellaNia.App.Phone.Views.Popup;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Page = TellaNia.App.Phone.Models.Page;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Shell fills `DocumentId` from the query parameter of the same name when navigating here;
    /// `UploadViewModel.OnUploadClicked` builds that route.
    /// </summary>
    [QueryProperty(nameof(DocumentId), nameof(DocumentId))]
    public class UploadDetailViewModel : BaseViewModel
    {
        private string topic = "";
        /// <summary>
        /// Its setter raises no change notification; the value is only read by `LoadDocument`.
        /// </summary>
        private int documentId;
        private Dokument document;
        private ObservableCollection<Models.Right> userRights;
        private Right selectedRight;
        /// <summary>
        /// Starts as an empty `Item`, so `Id` and `Text` can be read before the user picks
        /// anything. Archiving refuses to run until this holds a container whose `Id` is above
        /// zero.
        /// </summary>
        private Item searchTextContainer = new Item();
        private Item searchTextFolder = new Item();
        /// <summary>
        /// Passed on as `Archiv.ConvertToPdf`, so conversion is on unless the user turns it off.
        /// </summary>
        private bool pdfToggle = true;
        /// <summary>
        /// When true, a successful archive also removes the local document, its page files and its
        /// page records.
        /// </summary>
        private bool deleteToggle = false;
        /// <summary>
        /// Kept as a field so the `Dismissed` handler set up in `OnTopicFocused` can read the
        /// popup's binding context.
        /// </summary>
        private TopicPopup TopicPopup;

        public Command ArchiveDocumentCommand { get; }
        public Command CreateContainerCommand { get; }
        public Command CreateFolderCommand { get; }
        public Command TopicFocusedCommand { get; protected set; }

        public int DocumentId
        {
            get => documentId;
            set
            {
                documentId = value;
            }
        }
        public Dokument Document
        {
            get => document;
            set
            {
                document = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Public backing store of `Pages`; assigning it directly skips the change notification
        /// that `Pages` raises.
        /// </summary>
        public ObservableCollection<Page> pages { get; set; }

        public ObservableCollection<Page> Pages
        {
            get
            {
                return pages;
            }
            set
            {
                this.pages = value;
                OnPropertyChanged();
            }
        }

        public string Topic
        {
            get => topic;
            set
            {
                topic = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<Right> UserRights
        {
            get => userRights;
            set
            {
                userRights = value;
                OnPropertyChanged();
            }
        }

        public Right SelectedRight
        {
            get => selectedRight;
            set
            {
                selectedRight = value;
                OnPropertyChanged();
            }
        }

        public Item SearchTextContainer
        {
            get => searchTextContainer;
            set
            {
                searchTextContainer = value;
                OnPropertyChanged();
            }
        }

        public Item SearchTextFolder
        {
            get => searchTextFolder;
            set
            {
                searchTextFolder = value;
                OnPropertyChanged();
            }
        }

        public bool PdfToggle
        {
            get => pdfToggle;
            set
            {
                pdfToggle = value;
                OnPropertyChanged();
            }
        }

        public bool DeleteToggle
        {
            get => deleteToggle;
            set
            {
                deleteToggle = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<Item> items { get; set; }
        public ObservableCollection<Item> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                OnPropertyChanged();
            }
        }

        public Item selectedItem { get; set; }
        /// <summary>
        /// A non-null pick with `Type` 1 replaces `SearchTextContainer`, and any other `Type`
        /// replaces `SearchTextFolder`. For example, a result from `SearchFolder` carries `Type` 2,
        /// so selecting it sets the folder slot.
        /// </summary>
        public Item SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                OnPropertyChanged();
                if (value != null)
                {
                    if (value.Type == 1) // type container
                    {
                        SearchTextContainer = value;
                    }
                    else // type folder
                    {
                        SearchTextFolder = value;
                    }
                }
            }
        }

        /// <summary>
        /// Each command is wired to a private handler; `TopicFocusedCommand` expects
        /// `FocusEventArgs` as its parameter.
        /// </summary>
        public UploadDetailViewModel()
        {
            Title = AppResources.Upload;
            ArchiveDocumentCommand = new Command(OnArchiveDocumentClicked);
            CreateContainerCommand = new Command(OnCreateContainerClicked);
            CreateFolderCommand = new Command(OnCreateFolderClicked);
            TopicFocusedCommand = new Command(OnTopicFocused);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // `LoadRights` runs synchronously. `LoadDocument` is async void, so `OnAppearing`
            // returns before the document and pages arrive.
            LoadRights();
            LoadDocument();
        }

        /// <summary>
        /// Checks run in order: right, then topic, then a container `Id` above zero. The first
        /// missing piece shows its own alert, and nothing is sent.
        /// </summary>
        private async void OnArchiveDocumentClicked(object obj)
        {
            try
            {
                if (SelectedRight != null)
                {
                    if (!string.IsNullOrEmpty(Topic))
                    {
                        if (SearchTextContainer.Id > 0)
                        {
                            var item = new Archiv();
                            item.Dateiname = Document.Bezeichnung;
                            item.Extension = Document.Extension;

                            item.ContainerId = SearchTextContainer.Id;
                            // `FillTopics` may replace `SelectedRight` with the right held in
                            // `TempDataStore` before topics are collected.
                            item.Topics = FillTopics();
                            item.Folders.Add(SearchTextFolder.Id);
                            item.SelectedRight = 0;
                            item.MergeFiles = true;
                            item.ConvertToPdf = PdfToggle;

                            await DocumentService.PutDocumentAsync(Document, item);

                            // Local deletion only runs after `PutDocumentAsync` has returned. If
                            // the upload throws, the catch block runs and the local document and
                            // pages stay.
                            if (DeleteToggle)
                            {
                                await DocumentDataStore.DeleteDocumentAsync(Document.Id);
                                // For each page, the file is removed from disk before its record
                                // is removed from `PageDataStore`.
                                foreach (Page page in Pages)
                                {
                                    File.Delete(page.Path);
                                    await PageDataStore.DeletePageAsync(page.Id);
                                }
                            }

                            // ".." pops back to the previous Shell page once archiving is done.
                            await Shell.Current.GoToAsync("..");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.MessageArchiveContainer, AppResources.Ok);
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.MessageArchiveTopic, AppResources.Ok);
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.MessageArchiveRight, AppResources.Ok);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorArchiveDocument, AppResources.Ok);
            }
        }

        /// <summary>
        /// With the `WebClassified` permission, the right stored in `TempDataStore` decides the
        /// topics. If it has behaviour entries or fields, each field's `Topic` is added; otherwise
        /// the single `Topic` string is used. Without the permission, the list is just `[Topic]`.
        /// For example, a right with two fields yields their two topics and ignores `Topic`.
        /// </summary>
        private List<string> FillTopics()
        {
            var topics = new List<string>();

            var permissions = TempDataStore.GetPermissions();
            if (permissions.WebClassified)
            {
                SelectedRight = TempDataStore.GetSelectedRight();
                if (SelectedRight.Behaviour.Count > 0 || SelectedRight.Behaviour.Fields.Count > 0)
                {

                    foreach (Field field in SelectedRight.Behaviour.Fields)
                    {
                        topics.Add(field.Topic);
                    }
                }
                else
                {
                    topics.Add(Topic);
                }
            }
            else
            {
                topics.Add(Topic);
            }

            return topics;
        }

        /// <summary>
        /// Navigates to the registered "FolderPage" route; any navigation exception is logged and
        /// shown.
        /// </summary>
        private async void OnCreateFolderClicked(object obj)
        {
            try
            {
                await Shell.Current.GoToAsync("FolderPage");
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorCreateFolder, AppResources.Ok);
            }
        }
        /// <summary>
        /// Same pattern for the "ContainerPage" route, with its own error message.
        /// </summary>
        private async void OnCreateContainerClicked(object obj)
        {
            try
            {
                await Shell.Current.GoToAsync("ContainerPage");
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorCreateContainer, AppResources.Ok);
            }
        }

        /// <summary>
        /// Only acts when a right is chosen and the user has the `WebClassified` permission. The
        /// right is stored in `TempDataStore` so `FillTopics` reads the same one at archive time.
        /// </summary>
        private async void OnTopicFocused(object args)
        {
            if (SelectedRight != null)
            {
                var permissions = TempDataStore.GetPermissions();
                if (permissions.WebClassified)
                {
                    TempDataStore.SetSelectedRight(SelectedRight);
                    if (SelectedRight.Behaviour.Count > 0 || SelectedRight.Behaviour.Fields.Count > 0)
                    {
                        // For rights with behaviour entries or fields, topic entry goes through a
                        // popup. When it is dismissed, `Topic` is set from
                        // `TopicViewModel.SaveTopics` on the popup's binding context.
                        TopicPopup = new TopicPopup();
                        TopicPopup.Dismissed += (s, e) =>
                        {
                            var vm = TopicPopup.BindingContext as TopicViewModel;
                            Topic = vm.SaveTopics();
                        };
                        Application.Current.MainPage.Navigation.ShowPopup(TopicPopup);
                        ((FocusEventArgs)args).VisualElement.Unfocus();
                    }
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.MessageArchiveRight, AppResources.Ok);
            }
        }

        /// <summary>
        /// Replaces `Items` with a fresh collection, then adds one `Item` per found container. Each
        /// uses the organisation's `Id` and `Bezeichnung` with `Type` 1, so picking it fills the
        /// container slot.
        /// </summary>
        public async void SearchContainer()
        {
            try
            {
                Items = new ObservableCollection<Item>();
                var containers = await ContainerService.SearchContainerAsync(SearchTextContainer.Text, false);
                foreach (Container container in containers)
                {
                    Items.Add(new Item { Id = container.Organisation.Id, Type = 1, Text = container.Organisation.Bezeichnung});
                }

            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSearchContainer, AppResources.Ok);
            }
        }

        public async void SearchFolder()
        {
            try
            {
                Items = new ObservableCollection<Item>();
                // Results become `Type` 2 items, which `SelectedItem` routes to the folder slot.
                var folders = await MappeService.SearchMappeAsync(SearchTextFolder.Text, -1, false);
                foreach (Mappe folder in folders)
                {
                    Items.Add(new Item { Id = folder.Id, Type = 2, Text = folder.Bezeichnung });
                }

            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorSearchFolder, AppResources.Ok);
            }
        }

        /// <summary>
        /// Rebuilds `UserRights` from the cached permissions, keeping only rights whose `Type`
        /// equals "D". Null permissions leave the list empty and show an alert that is not awaited.
        /// </summary>
        public void LoadRights()
        {
            UserRights = new ObservableCollection<Right>();
            Permissions permissions = TempDataStore.GetPermissions();
            if (permissions != null)
            {
                foreach (var right in permissions.Rights)
                {
                    if (right.Type.Equals("D"))
                        UserRights.Add(right);
                }
            }
            else
            {
                Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorPermissions, AppResources.Ok);
            }
        }

        public async void LoadDocument()
        {
            IsBusy = true;
            try
            {
                // `Document` is set before the pages are loaded, so bindings to it update while
                // `Pages` is still being filled.
                Document = await DocumentDataStore.GetDocumentAsync(DocumentId);
                var pages = await PageDataStore.GetPagesAsync(DocumentId);

                Pages = new ObservableCollection<Page>();
                foreach (Page page in pages)
                {
                    Pages.Add(page);
                }

                // Attaching the same collection makes `Document.Pages` and `Pages` refer to one
                // list, and the archive delete loop walks it.
                Document.Pages = Pages;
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
    }
}
