/*
 * Lets the user place stamp templates on positions of one document and save them. Shell navigation
 * fills DocumentId, and OnAppearing then loads the available templates into Stamps and the
 * document's thumbnail. Dropping copies SelectedStamp into DocumentStamps under the drop position.
 * Editing opens a popup bound to this view model for stamps with free text. Reset clears the
 * placements, and save sends all placed stamps to DocumentService and then navigates back one
 * page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Extensions;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Resources;
using TellaNia.App.Phone.Views.Popup;
using System.Windows.Input;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Shell fills DocumentId from the query parameter of the same name, and LoadThumbnail reads
    /// it, so it has to be set before the page appears.
    /// </summary>
    [QueryProperty(nameof(DocumentId), nameof(DocumentId))]
    public class StampViewModel : BaseViewModel
    {
        private Stempel selectedStamp;
        /// <summary>
        /// Placed stamps keyed by position id, so a position holds at most one stamp. A Dictionary
        /// raises no change events of its own, so each method that changes it calls
        /// OnPropertyChanged by hand.
        /// </summary>
        private Dictionary<string, Stempel> documentStamps;
        private Stempel editStamp;
        private StampPopup StampPopup;
        public int DocumentId { get; set; }

        /// <summary>
        /// Each read of these getters returns a new Command, and the string parameter is the
        /// position id.
        /// </summary>
        public ICommand DropCommand => new Command<string>(OnDrop);
        public ICommand EditCommand => new Command<string>(OnEdit);
        public ICommand SaveCommand => new Command(OnSave);
        public ICommand ResetCommand => new Command(OnReset);

        /// <summary>
        /// Assigning this directly skips change notification; only the Thumbnail property raises
        /// it.
        /// </summary>
        public byte[] thumbnail { get; set; }
        public byte[] Thumbnail
        {
            get => thumbnail;
            set
            {
                thumbnail = value;
                OnPropertyChanged(nameof(Thumbnail));
            }
        }

        public ObservableCollection<Stempel> stamps { get; set; }
        public ObservableCollection<Stempel> Stamps
        {
            get { return stamps; }
            set
            {
                stamps = value;
                OnPropertyChanged(nameof(Stamps));
            }
        }

        public Stempel SelectedStamp
        {
            get => selectedStamp;
            set
            {
                selectedStamp = value;
                OnPropertyChanged(nameof(SelectedStamp));
            }
        }

        public Dictionary<string, Stempel> DocumentStamps
        {
            get => documentStamps;
            set
            {
                documentStamps = value;
                OnPropertyChanged(nameof(DocumentStamps));
            }
        }

        public Stempel EditStamp
        {
            get => editStamp;
            set
            {
                editStamp = value;
                OnPropertyChanged(nameof(EditStamp));
            }
        }

        public string imagePos { get; set; } = "drop.png";
        public string ImagePos
        {
            get { return imagePos; }
            set
            {
                imagePos = value;
                OnPropertyChanged(nameof(ImagePos));
            }
        }

        public StampViewModel()
        {
            Title = AppResources.Stamp;
            Stamps = new ObservableCollection<Stempel>();
            DocumentStamps = new Dictionary<string, Stempel>();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            LoadStamps();
            LoadThumbnail();
        }

        /// <summary>
        /// SelectedStamp must be non-null because its values are read. They are copied into a new
        /// Stempel tagged with this DocumentId and the drop position, so the template itself is not
        /// stored.
        /// </summary>
        public void OnDrop(string id)
        {
            var stamp = new Stempel
            {
                Id = SelectedStamp.Id,
                Path = SelectedStamp.Path,
                Text = SelectedStamp.Text,
                Thumbnail = SelectedStamp.Thumbnail,
                HasFreeText = SelectedStamp.HasFreeText,
                DocumentId = this.DocumentId,
                Position = id
            };

            // Dropping on an occupied position replaces its stamp, e.g. dropping twice on position
            // A leaves one entry for A holding the second stamp.
            if (DocumentStamps.ContainsKey(id))
            {
                DocumentStamps.Remove(id);
                DocumentStamps.Add(id, stamp);
            }
            else
            {
                DocumentStamps.Add(id, stamp);
            }
            OnPropertyChanged(nameof(DocumentStamps));
        }

        /// <summary>
        /// Does nothing unless the position holds a stamp with free text. EditStamp is then set to
        /// the stored placement, and the popup is bound to this view model so it can reach
        /// EditStamp.
        /// </summary>
        public async void OnEdit(string id)
        {
            if (DocumentStamps.ContainsKey(id))
            {
                EditStamp = DocumentStamps[id];
                if (EditStamp.HasFreeText)
                {

                    StampPopup = new StampPopup { BindingContext = this };
                    StampPopup.Dismissed += (s, data) =>
                    {
                        _ = StampPopup.BindingContext;
                    };
                    Application.Current.MainPage.Navigation.ShowPopup(StampPopup);
                }
            }
        }

        /// <summary>
        /// Sends all placements in one call in the dictionary's key order, and goes back only after
        /// that call succeeds. With no placements it shows an error and stays on the page, and
        /// exceptions are logged and shown instead of propagating.
        /// </summary>
        public async void OnSave()
        {
            try
            {
                if (DocumentStamps.Keys.Count > 0)
                {
                    var list = new List<Stempel>();
                    foreach(var item in DocumentStamps.Keys)
                    {
                        list.Add(DocumentStamps[item]);
                    }
                    await DocumentService.PutDocumentStempelAsync(list);
                    await Shell.Current.GoToAsync("..");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorNoStamps, AppResources.Ok);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorStampDocument, AppResources.Ok);
            }
        }

        /// <summary>
        /// Stamps and Thumbnail are kept, and ImagePos returns to its default drop.png.
        /// </summary>
        public void OnReset()
        {
            DocumentStamps.Clear();
            OnPropertyChanged(nameof(DocumentStamps));
            ImagePos = "drop.png";
        }

        /// <summary>
        /// A null result keeps the current Stamps, while a non-null one replaces the whole
        /// collection.
        /// </summary>
        public async void LoadStamps()
        {
            try
            {
                var stamps = await DocumentService.GetDocumentStempelAsync(false);
                if (stamps != null)
                {
                    Stamps = new ObservableCollection<Stempel>(stamps);
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadStamps, AppResources.Ok);
            }
        }

        /// <summary>
        /// OnAppearing does not await this or LoadStamps, so the two loads run side by side and
        /// report failures separately.
        /// </summary>
        public async void LoadThumbnail()
        {
            try
            {
                Thumbnail = await DocumentService.GetDocumentThumbnailAsync(this.DocumentId, false);
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadDocument, AppResources.Ok);
            }
        }
    }
}
