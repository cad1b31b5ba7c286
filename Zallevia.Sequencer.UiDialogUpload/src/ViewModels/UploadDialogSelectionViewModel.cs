using Zallevia.CustomWindow;
using Zallevia.DialogService;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.UiDialogUpload.ViewModels.Selection;
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Zallevia.Sequencer.UiDialogUpload.ViewModels
{
    /// <summary>
    /// View model for the UploadDialogSelectionView
    /// </summary>
    public class UploadDialogSelectionViewModel : BindableBase
    {
        /// <summary>
        /// Store for all selections for the upload
        /// </summary>
        private readonly UploadSettingsStore _uploadSettingsStore;

        /// <summary>
        /// Handle to the ProjectHandler
        /// </summary>
        private IProjectService _getProjectDefinitionsService;

        /// <summary>
        /// Initial selected item in the tree view
        /// </summary>
        private ProjectItem _treeViewSelctionItem;

        /// <summary>
        /// Dialog service for this viewmodel
        /// </summary>
        private ZalleviaDialogService _dialogService;

        /// <summary>
        /// Collection of all items shown in the treeview
        /// </summary>
        public ObservableCollection<ProjectItem> Items { get; set; }

        /// <summary>
        /// Property to deselect the treeview in the ui
        /// </summary>
        public ProjectItem TreeViewNull
        {
            get { return _treeViewSelctionItem; }
            set
            {
                // Any assignment clears the selection; the value passed in is ignored, then the
                // change is raised for the view.
                _treeViewSelctionItem = null;
                OnPropertyChanged("TreeViewNull");
            }
                
        }

        /// <summary>
        /// True if at least one item i selected in the list of existing pools for this type
        /// </summary>
        public bool HasSelected
        {
            get
            {
                // No items yet means nothing selected, which keeps Finish disabled.
                if (Items == null)
                    return false;

                foreach (var sourcePoolsItem in Items)
                {
                    if (sourcePoolsItem.IsSelected == true)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Are all item names valid
        /// </summary>
        public bool AllNamesValid
        {
            get
            {
                // Without items the names count as invalid; an empty list counts as valid.
                if (Items == null)
                    return false;

                foreach (var sourcePoolsItem in Items)
                {
                    if (sourcePoolsItem.HasErrors)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uploadSettingsStore"></param>
        /// <param name="getProjectDefinitionsService"></param>
        public UploadDialogSelectionViewModel(UploadSettingsStore uploadSettingsStore, IProjectService getProjectDefinitionsService)
        {
            _uploadSettingsStore = uploadSettingsStore;
            _getProjectDefinitionsService = getProjectDefinitionsService;
            // Needs Application.Current at construction; the cast yields null when the main window
            // is not an ZalleviaMainWindow.
            var owner = Application.Current.MainWindow as ZalleviaMainWindow;
            _dialogService = new ZalleviaDialogService();
            _dialogService.RegisterPotentialOwner(owner);

            Items = new ObservableCollection<ProjectItem>();
        }

        /// <summary>
        /// Moves the information from the ui elements to the storage
        /// </summary>
        public void Persist()
        {
            // Cleared first so repeated calls add no duplicates; entries keep the order of Items
            // and are the same Model instances, so later Skip flags reach the upload.
            _uploadSettingsStore.SelectedProjects.Clear();
            foreach (var item in Items)
            {
                if (item.IsSelected == true)
                {
                    _uploadSettingsStore.SelectedProjects.Add(item.Model);
                }
            }
        }

        /// <summary>
        /// Populates the UI elements with the data from the project handler
        /// </summary>
        /// <returns></returns>
        public bool InitViewModel(UploadHandler uploadHandler)
        {
            // Get plc content
            var plcContent = uploadHandler.GetPlcContent();

            // Check if no connection could be established
            if (plcContent == null)
            {
                // A null list means the device listing failed; returning false makes the caller
                // close the dialog.
                _dialogService.ShowMessageDialogAsync("No connection could be established.", "Error", DialogButton.OK, DialogIcon.Error);
                return false;
            }

            // Access the names
            var plcContentNames = plcContent.ConvertAll(input => input.Name);

            Items.Clear();
            
            // Extract project list
            var allProjectsList = _getProjectDefinitionsService.ProjectList;


            // Remove all projects, which are not saved
            var names = new List<Project>();
            foreach (var projectDefinition in allProjectsList.Projects)
            {
                // Only projects with a save location are offered; with none left the dialog closes
                // after the message.
                if (!string.IsNullOrEmpty(projectDefinition.SaveLocation))
                {
                    names.Add(projectDefinition);
                }
            }

            if(names.Count == 0)
            {
                _dialogService.ShowMessageDialogAsync("There are no projects loaded.", "Upload not possible", DialogButton.OK, DialogIcon.Information);
                return false;
            }

            foreach (var projectDefinition in names)
            {
                // Each item receives the names already on the device alongside the project's own
                // name.
                var item = new ProjectItem(new ProjectUploadInfo() { ProjectDefinition = projectDefinition}, plcContentNames, projectDefinition.Name);

                // Item events are forwarded so the dialog can re-evaluate Finish when selection or
                // name errors change.
                item.PropertyChanged += ProjViewModelOnPropertyChanged;
                item.ErrorsChanged += ProjViewModelOnErrorsChanged;

                Items.Add(item);
            }
            return true;

        }

        private void ProjViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "IsSelected")
            {
                OnPropertyChanged("HasSelected");
            }
        }

        private void ProjViewModelOnErrorsChanged(object sender, DataErrorsChangedEventArgs dataErrorsChangedEventArgs)
        {
            OnPropertyChanged("AllNamesValid");
        }
    }
}
