/*
 * Drives the project tree, with one ProjectItemViewModel per project in the project service, kept
 * in step with its ProjectListChanged events. The current selection lives in SelectedItem and
 * comes either from the view or from a row's SelectionChangeRequestEvent. Each change resolves the
 * owning project and publishes SelectedProjectChangedEvent and SelectedSequenceChangedEvent
 * through the event aggregator. It then refreshes the Add, Delete and Edit commands and moves the
 * focus flags in the tree. All three commands act on the selected project, which is the parent row
 * when a sequence is selected.
 */
using Microsoft.Practices.Prism.Commands;
using Zallevia.CustomControls;
using Zallevia.DialogService;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Language;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.UiSelection.Views;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;

namespace Zallevia.Sequencer.UiSelection.ViewModels
{
    public class SelectionViewModel : BindableBase
    {
        private IEventAggregator _eventAggregator;
        private IProjectService _projectService;
        private IFilemanagementService _filemanagementService;
        private ITreeViewItem _selected;
        /// <summary>
        /// The project of the current selection: the item itself for a project, its parent for a
        /// sequence, and null when nothing is selected; the Add, Delete and Edit commands act on
        /// it.
        /// </summary>
        private ProjectItemViewModel _selectedProject;
        private ITreeViewItem _previousSelectedItem;
        private IDialogService _zalleviaDeleteUnloadDialogService;

        public ObservableCollection<ProjectItemViewModel> Projects { get; set; }

        public ITreeViewItem SelectedItem
        {
            get
            {
                return this._selected;
            }
            set
            {
                _previousSelectedItem = this._selected;

                // SetProperty skips equal values, so re-selecting the current item, as the view
                // does on every left click on a node, publishes nothing again.
                if (SetProperty(ref this._selected, value))
                {
                    SelectionChanged();
                }
            }
        }

        public ObservableRangeCollection<object> SelectedItems { get; set; }

        public DelegateCommand ExpandedCommand { get; set; }
        public DelegateCommand CollapsedCommand { get; set; }
        public DelegateCommand AddCommand { get; set; }
        public DelegateCommand DeleteCommand { get; set; }
        public DelegateCommand EditCommand { get; set; }


        public SelectionViewModel(IEventAggregator eventAggregator, IProjectService projectService, IFilemanagementService filemanagementService)
        {
            this._eventAggregator = eventAggregator;
            this._projectService = projectService;
            this._filemanagementService = filemanagementService;

            this.Projects = new ObservableCollection<ProjectItemViewModel>();
            this.SelectedItems = new ObservableRangeCollection<object>();
            this.SelectedItems.CollectionChanged += SelectedItemsOnCollectionChanged;

            this.CollapsedCommand = new DelegateCommand(CollapsedCommandExecute);
            this.ExpandedCommand = new DelegateCommand(ExpandendCommandExecute);
            this.AddCommand = new DelegateCommand(AddCommandExecute, AddCommandCanExecute);
            this.DeleteCommand = new DelegateCommand(DeleteCommandExecute, DeleteCommandCanExecute);
            this.EditCommand = new DelegateCommand(EditCommandExecute, EditCommandCanExecute);

            _zalleviaDeleteUnloadDialogService = new ZalleviaDeleteUnloadDialog();
            // The dialog throws unless the owner it finds is an ZalleviaMainWindow.
            _zalleviaDeleteUnloadDialogService.RegisterPotentialOwner(Application.Current.MainWindow);

            // Project rows show a name built from the project's name, so they are refreshed
            // whenever SequenceNameChanged is published.
            this._eventAggregator.GetEvent<SequenceNameChanged>().Subscribe(SequenceNameChangedHandler);

            this._projectService.ProjectList.ProjectListChanged += ProjectListOnProjectListChanged;

            RecreateViewModel();
        }

        private void ExpandendCommandExecute()
        {
            Console.WriteLine("expanded");
            // Publishes true on expand and false on collapse for whatever listens to
            // SelectionChangeExpandedEvent.
            this._eventAggregator.GetEvent<SelectionChangeExpandedEvent>().Publish(true);
        }

        private void CollapsedCommandExecute()
        {
            Console.WriteLine("collapsed");
            this._eventAggregator.GetEvent<SelectionChangeExpandedEvent>().Publish(false);
        }

        /// <summary>
        /// Builds one row per project and subscribes to its selection requests, so a row can move
        /// the selection, for example when its first child sequence is added.
        /// </summary>
        private void RecreateViewModel()
        {
            Projects.Clear();

            foreach (var project in _projectService.ProjectList.Projects)
            {
                var projItemViewModel = new ProjectItemViewModel(project);
                this.Projects.Add(projItemViewModel);
                projItemViewModel.SelectionChangeRequestEvent += ProjectViewModelOnSelectionChangeRequestEvent;
            }
        }

        private void ProjectListOnProjectListChanged(object sender, Entities.Events.ProjectListChangeEventArgs projectListChangeEventArgs)
        {
            // Added rows are appended and wired the same way as in RecreateViewModel. A deletion
            // removes the first row whose model is the same instance, breaking at once so the
            // foreach does not continue over the changed collection.
            if (projectListChangeEventArgs.ChangeType == Entities.Events.ListChangeType.Added)
            {
                var vm = new ProjectItemViewModel(projectListChangeEventArgs.Project);
                this.Projects.Add(vm);
                vm.SelectionChangeRequestEvent += ProjectViewModelOnSelectionChangeRequestEvent;
            }
            else if (projectListChangeEventArgs.ChangeType == Entities.Events.ListChangeType.Deleted)
            {
                foreach (var projectItemViewModel in this.Projects)
                {
                    if (projectItemViewModel.ProjectModel == projectListChangeEventArgs.Project)
                    {
                        this.Projects.Remove(projectItemViewModel);
                        break;
                    }
                }
            }
            else if (projectListChangeEventArgs.ChangeType == Entities.Events.ListChangeType.Update)
            {
                foreach (var projectItemViewModel in this.Projects)
                {
                    if (projectItemViewModel.ProjectModel == projectListChangeEventArgs.Project)
                    {
                        projectItemViewModel.ModelUpdated();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A row's request goes through the SelectedItem setter, so it takes the same path as a
        /// click, including the equal-value check; a null request clears the selection.
        /// </summary>
        private void ProjectViewModelOnSelectionChangeRequestEvent(object sender, SelectionChangeReguestEventArgs selectionChangeReguestEventArgs)
        {
            this.SelectedItem = selectionChangeReguestEventArgs.NewSelectedItem;
        }

        private void SelectedItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {

        }

        private void SelectionChanged()
        {
            if (_selected != null)
            {
                // Saved is read before publishing. If it was true then, ProjectSaved is called
                // afterwards, so a project that entered the selection change saved is marked saved
                // again once the handlers have run.
                bool projectSaved;
                if (_selected.IsProject)
                {
                    _selectedProject = _selected as ProjectItemViewModel;

                    // Get if laste project save status changed
                    if (_selectedProject.ProjectModel.Saved == true)
                    {
                        projectSaved = true;
                    }
                    else
                    {
                        projectSaved = false;
                    }

                    this._eventAggregator.GetEvent<SelectedProjectChangedEvent>().Publish(_selectedProject.ProjectModel);
                    // For a project row, the published sequence is its first sequence, which has
                    // no child row of its own.
                    this._eventAggregator.GetEvent<SelectedSequenceChangedEvent>().Publish(_selectedProject.FirstSequence);

                    // If laste project save change
                    if (projectSaved)
                    {
                        _selectedProject.ProjectModel.ProjectSaved();
                    }
                }
                else if (_selected.IsSequence)
                {
                    // ParentItem searches only child rows, so the selected sequence must be listed
                    // in some project's SubSequences; otherwise _selectedProject is null and the
                    // next line throws.
                    _selectedProject = this.ParentItem(_selected) as ProjectItemViewModel;

                    // Get if laste project save status changed
                    if (_selectedProject.ProjectModel.Saved == true)
                    {
                        projectSaved = true;
                    }
                    else
                    {
                        projectSaved = false;
                    }

                    this._eventAggregator.GetEvent<SelectedProjectChangedEvent>().Publish(_selectedProject.ProjectModel);

                    var sequenceItemViewModel = _selected as SequenceItemViewModel;
                    this._eventAggregator.GetEvent<SelectedSequenceChangedEvent>().Publish(sequenceItemViewModel.Model);

                    // If laste project save change
                    if (projectSaved)
                    {
                        _selectedProject.ProjectModel.ProjectSaved();
                    }

                    // Queued on the dispatcher, so the parent project is added to SelectedItems
                    // after this selection change finishes. The null check reads _selectedProject
                    // when the queued work runs, not now.
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        if (this._selectedProject != null)
                        {
                            this.SelectedItems.Add(this._selectedProject);
                        }
                    });
                }
                
            }
            else
            {
                // With nothing selected, both events are published with null so that listeners
                // drop their previous project and sequence.
                _selectedProject = null;
                this._eventAggregator.GetEvent<SelectedProjectChangedEvent>().Publish(null);
                this._eventAggregator.GetEvent<SelectedSequenceChangedEvent>().Publish(null);
            }
            // All three CanExecute checks read _selected or _selectedProject, which have just
            // changed, so bound buttons must be told to query them again.
            this.AddCommand.RaiseCanExecuteChanged();
            this.DeleteCommand.RaiseCanExecuteChanged();
            this.EditCommand.RaiseCanExecuteChanged();

            this.AdjustFocus(_selected);
        }

        /// <summary>
        /// Sets HasFocus on every row in one pass: the selected row is true, and so is its parent
        /// project when a sequence is selected; all other rows are false. Selecting sequence B of
        /// project P sets P and B true and every other row false. Selecting P sets P true and all
        /// of its children false.
        /// </summary>
        private void AdjustFocus(ITreeViewItem selected)
        {
            foreach (var projectItemViewModel in Projects)
            {
                if (selected == projectItemViewModel)
                {
                    projectItemViewModel.HasFocus = true;
                    foreach (var sequenceItemViewModel in projectItemViewModel.SubSequences)
                    {
                        sequenceItemViewModel.HasFocus = false;
                    }
                }
                else
                {
                    // A parent is first set false here and is set back to true below if one of its
                    // children is the selection.
                    projectItemViewModel.HasFocus = false;
                    foreach (var sequenceItemViewModel in projectItemViewModel.SubSequences)
                    {
                        if(selected == sequenceItemViewModel)
                        {
                            projectItemViewModel.HasFocus = true;
                            sequenceItemViewModel.HasFocus = true;
                        }
                        else
                        {
                            sequenceItemViewModel.HasFocus = false;
                        }
                    }
                }
            }
        }

        private void AddCommandExecute()
        {
            // Checked again because the CanExecute state the UI last saw may be stale.
            if (_selectedProject.ProjectModel.CanAddSequences())
            {
                var model = _selectedProject.ProjectModel.AddSequence();
            }
            // Queried again because the project's answer to CanAddSequences may change once a
            // sequence has been added.
            this.AddCommand.RaiseCanExecuteChanged();
        }

        private bool AddCommandCanExecute()
        {
            if(this._selectedProject != null){
                Console.WriteLine(_selectedProject.ProjectModel.CanAddSequences());
            }
            return this._selectedProject != null && this._selectedProject.ProjectModel.CanAddSequences();
        }

        private async void DeleteCommandExecute()
        {
            if (_selectedProject != null)
            {
                // This dialog labels Yes as Delete and No as Unload. Yes removes the file and the
                // project, No only unloads the project, and Cancel or any other result does
                // nothing.
                var result =
                    await _zalleviaDeleteUnloadDialogService.ShowMessageDialogAsync(string.Format(LanguageRes.DeleteUnloadProjectConfirmDialogMessage, _selectedProject.Name),
                        LanguageRes.DeleteUnloadProjectConfirmDialogHeader, DialogButton.YesNoCancel, DialogIcon.Question);
                switch (result)
                {
                    case DialogResult.Yes:
                        // The file is deleted first. On any error other than None, an error box is
                        // shown and the method returns, leaving the project loaded and selected.
                        if(this._filemanagementService.DeleteFile(this._selectedProject.ProjectModel.SaveLocation) != Errors.FileManagementErrors.None)
                        {
                            await _zalleviaDeleteUnloadDialogService.ShowMessageDialogAsync($"File Error.", "Not possible to delete file", DialogButton.Ok, DialogIcon.Error);
                            return;
                        }
                        this._projectService.DeleteProject(_selectedProject.ProjectModel);
                        // Clearing the selection runs SelectionChanged with null, which publishes
                        // null for both project and sequence.
                        this.SelectedItem = null;
                        
                        break;
                    case DialogResult.No:
                        this._projectService.DeleteProject(_selectedProject.ProjectModel);
                        this.SelectedItem = null;
                        
                        break;
                    default:
                        break;
                }
            }
        }

        private bool DeleteCommandCanExecute()
        {
            return this._selected != null;
        }

        private async void EditCommandExecute()
        {
            // Edit always renames the project: with a sequence selected, _selectedProject is its
            // parent, so the project row's edit mode is switched on.
            await this._selectedProject.EditCommand.Execute();
        }

        private bool EditCommandCanExecute()
        {
            return this._selectedProject != null;
        }

        /// <summary>
        /// Finds the project whose SubSequences holds the child by reference, or returns null. A
        /// project's first sequence has no row there, and project rows never match.
        /// </summary>
        private ITreeViewItem ParentItem(ITreeViewItem child)
        {
            foreach (var project in Projects)
            {
                foreach (var sub in project.SubSequences)
                {
                    if (child == sub)
                    {
                        return project;
                    }
                }
            }
            return null;
        }

        private void SequenceNameChangedHandler(Project project)
        {
            // Every row for the given project is refreshed, not just the first, since the loop
            // does not break.
            foreach (var proj in Projects)
            {
                if (proj.ProjectModel == project)
                {
                    proj.TriggerNameOnPropertyChanged();
                }
            }
        }
    }
}
