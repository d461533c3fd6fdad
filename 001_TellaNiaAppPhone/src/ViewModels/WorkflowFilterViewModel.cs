/*
 * Backs the workflow filter page: it fills the description, group and state pickers from
 * WorkflowService, restores each selection and the reminder and locked toggles from
 * WorkflowDataStore, and writes all of them back on leaving or reset. Pickers are restored by
 * matching the stored object's Id against the freshly loaded items, so a selection survives only
 * if the service still returns that Id. OnAppearing starts the three list loaders as async void
 * calls without awaiting them, so they run concurrently and the state loader cannot rely on a
 * description already being selected. LoadWorkflowTypes is not among the loaders OnAppearing
 * starts.
 */
using TellaNia.App.Phone.Datastore;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Services;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using TellaNia.App.Phone.Resources;

namespace TellaNia.App.Phone.ViewModels
{
    public class WorkflowFilterViewModel : BaseViewModel
    {
        public Command BackCommand { get; }
        public Command ResetCommand { get; }

        /// <summary>
        /// Lower-case properties hold the collections; the capitalised ones wrap them and raise
        /// change notification when a collection is replaced.
        /// </summary>
        public ObservableCollection<WorkflowTyp> types { get; private set; }
        public ObservableCollection<WorkflowTyp> Types { get => types; set { types = value; OnPropertyChanged("Types"); } }
        private WorkflowTyp selectedType;
        public WorkflowTyp SelectedType { get => selectedType; set { selectedType = value; OnPropertyChanged("SelectedType"); } }

        public ObservableCollection<WorkflowDesc> descriptions { get; private set; }
        public ObservableCollection<WorkflowDesc> Descriptions { get => descriptions; set { descriptions = value; OnPropertyChanged("Descriptions"); } }
        private WorkflowDesc selectedDescription;
        public WorkflowDesc SelectedDescription { get => selectedDescription; set { selectedDescription = value; OnPropertyChanged("SelectedDescription"); } }

        public ObservableCollection<WorkflowGroup> groups { get; private set; }
        public ObservableCollection<WorkflowGroup> Groups { get => groups; set { groups = value; OnPropertyChanged("Groups"); } }
        private WorkflowGroup selectedGroup;
        public WorkflowGroup SelectedGroup { get => selectedGroup; set { selectedGroup = value; OnPropertyChanged("SelectedGroup"); } }

        public ObservableCollection<WorkflowState> states { get; private set; }
        public ObservableCollection<WorkflowState> States { get => states; set { states = value; OnPropertyChanged("States"); } }
        private WorkflowState selectedState;
        public WorkflowState SelectedState { get => selectedState; set { selectedState = value; OnPropertyChanged("SelectedState"); } }

        private bool reminderToggle;
        public bool ReminderToggle { get => reminderToggle; set { reminderToggle = value; OnPropertyChanged("ReminderToggle"); } }
        private bool lockedToggle;
        public bool LockedToggle { get => lockedToggle; set { lockedToggle = value; OnPropertyChanged("LockedToggle"); } }

        public WorkflowFilterViewModel()
        {
            Title = AppResources.WorkflowFilter;
            BackCommand = new Command(OnGoBack);
            ResetCommand = new Command(OnResetClicked);

            // Created here so the loaders can call Clear and Add without null checks.
            Types = new ObservableCollection<WorkflowTyp>();
            Descriptions = new ObservableCollection<WorkflowDesc>();
            Groups = new ObservableCollection<WorkflowGroup>();
            States = new ObservableCollection<WorkflowState>();

            ReminderToggle = false;
            LockedToggle = false;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Each loader returns at its first await, so LoadFilter runs while the lists are still
            // loading; the toggles are set at once and picker selections follow as each list
            // arrives.
            LoadWorkflowDescriptions();
            LoadWorkflowGroups();
            LoadWorkflowStates();
            LoadFilter();
        }

        public void OnGoBack()
        {
            // Saving before navigating back lets WorkflowViewModel, on reappearing, pick its
            // filter icon from the values just stored.
            SaveFilter();
            Shell.Current.GoToAsync("..");
        }

        private async void OnResetClicked(object obj)
        {
            // Null leaves the pickers empty rather than on the Id 0 placeholder, and saving stores
            // the nulls and false toggles right away, without leaving the page.
            SelectedType = null;
            SelectedDescription = null;
            SelectedGroup = null;
            SelectedState = null;
            ReminderToggle = false;
            LockedToggle = false;
            SaveFilter();
        }

        public async void LoadWorkflowDescriptions()
        {
            try
            {
                Descriptions.Clear();
                // A placeholder with Id 0 comes first; ordering only the service items keeps it at
                // the top whatever their names.
                Descriptions.Add(new WorkflowDesc { Id = 0, Bezeichnung = "- Alle -" });
                foreach (var i in (await WorkflowService.SearchWorkflowDescAsync(forceRefresh: true)).OrderBy(desc => desc.Bezeichnung))
                {
                    Descriptions.Add(i);
                }

                if (WorkflowDataStore.GetWorkflowDesc() != null)
                {
                    // Matched by Id rather than by reference; FirstOrDefault gives null when that
                    // Id is gone, leaving nothing selected. Example: a stored Id 0 selects the
                    // placeholder.
                    SelectedDescription = Descriptions.Where(i => i.Id == WorkflowDataStore.GetWorkflowDesc().Id).FirstOrDefault(); ;
                }
            }
            catch (Exception ex)
            {
                // Catching here matters because the method is async void and OnAppearing cannot
                // observe its failures; items added before the error stay in the list.
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadWorkflowDescriptions, AppResources.Ok);
            }
        }

        public async void LoadWorkflowTypes()
        {
            try
            {
                // Unlike the other lists, types get no Id 0 placeholder, so there is no entry
                // meaning all types.
                Types.Clear();
                foreach (var i in (await WorkflowService.SearchWorkflowTypesAsync(forceRefresh: true)).OrderBy(desc => desc.Bezeichnung))
                {
                    Types.Add(i);
                }

                if (WorkflowDataStore.GetWorkflowTyp() != null)
                {
                    SelectedType = Types.Where(i => i.Id == WorkflowDataStore.GetWorkflowTyp().Id).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadWorkflowTypes, AppResources.Ok);
            }
        }

        public async void LoadWorkflowGroups()
        {
            try
            {
                Groups.Clear();
                Groups.Add(new WorkflowGroup { Id = 0, Bezeichnung = "- Alle -" });
                foreach (var i in (await WorkflowService.SearchWorkflowGroupAsync(forceRefresh: true)).OrderBy(desc => desc.Bezeichnung))
                {
                    Groups.Add(i);
                }

                if (WorkflowDataStore.GetWorkflowGroup() != null)
                {
                    SelectedGroup = Groups.Where(i => i.Id == WorkflowDataStore.GetWorkflowGroup().Id).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadWorkflowGroups, AppResources.Ok);
            }
        }

        /// <summary>
        /// The state list depends on the selected description: with none selected, the saved one is
        /// used, since OnAppearing starts this together with LoadWorkflowDescriptions, which
        /// restores it; with neither, 0 is sent to the service.
        /// </summary>
        public async void LoadWorkflowStates()
        {
            try
            {
                States.Clear();
                States.Add(new WorkflowState { Id = 0, Bezeichnung = "- Alle -" });

                // Example: a selected description with Id 5 sends 5; selecting the placeholder
                // sends 0, the same as having no description at all.
                int workflowDescId = 0;
                if (this.SelectedDescription != null)
                {
                    workflowDescId = SelectedDescription.Id;
                }
                else if (WorkflowDataStore.GetWorkflowDesc() != null)
                {
                    workflowDescId = WorkflowDataStore.GetWorkflowDesc().Id;
                }

                foreach (var i in (await WorkflowService.SearchWorkflowStateAsync(workflowDescId, forceRefresh: true)).OrderBy(desc => desc.Bezeichnung))
                {
                    States.Add(i);
                }
                // A stored state that is not in the list for this description leaves SelectedState
                // null.
                if (WorkflowDataStore.GetWorkflowState() != null)
                {
                    SelectedState = States.Where(i => i.Id == WorkflowDataStore.GetWorkflowState().Id).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadWorkflowStates, AppResources.Ok);
            }
        }

        public void LoadFilter()
        {
            // Only the toggles are read here; picker selections need the loaded items and are
            // restored by the loaders.
            LockedToggle = WorkflowDataStore.GetWorkflowLocked();
            ReminderToggle = WorkflowDataStore.GetWorkflowReminder();
        }

        public void SaveFilter()
        {
            // Every value is written, including null for a picker with no selection, so the stored
            // filter mirrors the page exactly.
            WorkflowDataStore.SetWorkflowTyp(SelectedType);
            WorkflowDataStore.SetWorkflowDesc(SelectedDescription);
            WorkflowDataStore.SetWorkflowGroup(SelectedGroup);
            WorkflowDataStore.SetWorkflowState(SelectedState);
            WorkflowDataStore.SetWorkflowLocked(LockedToggle);
            WorkflowDataStore.SetWorkflowReminder(ReminderToggle);
        }
    }
}
