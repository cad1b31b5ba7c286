/*
 * Presents one Project as a top-level tree row. The project's first sequence is held as
 * FirstSequence, and selecting the row stands for selecting that sequence. Every later sequence
 * becomes a SequenceItemViewModel child in SubSequences. Children are built once in the
 * constructor, and afterwards ProjectChange events add, remove or update them one at a time.
 * Selection requests go out through SelectionChangeRequestEvent, which SelectionViewModel
 * subscribes to.
 */
using Zallevia.CustomWindow;
using Zallevia.DialogService;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Language;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Zallevia.Sequencer.UiSelection.ViewModels
{
    public class ProjectItemViewModel : BindableBase, ITreeViewItem
    {
        /// <summary>
        /// Holds every sequence after the first; the first one is kept in _firstSequenceModel
        /// instead and never gets a row here.
        /// </summary>
        public ObservableCollection<SequenceItemViewModel> SubSequences { get; set; }

        private Project _projectModel;

        public Project ProjectModel
        {
            get
            {
                return _projectModel;
            }
        }

        private Sequence _firstSequenceModel;

        public Sequence FirstSequence
        {
            get
            {
                return _firstSequenceModel;
            }
        }

        public string Name
        {
            get
            {
                // For a project named Demo this yields "Demo/MainSequence". Because the value is
                // computed, changes to it must be announced by hand, as EndEditCommandExecute and
                // TriggerNameOnPropertyChanged do.
                return ProjectModel.Name + "/" + this.MainSequenceName;
            }
        }

        public string MainSequenceName
        {
            get
            {
                return "MainSequence";
            }
        }
        public bool IsProject { get { return true; } }
        public bool IsSequence { get { return false; } }

        /// <summary>
        /// Tracks the project's own Saved flag, while HasUnsavedChanges below tracks only the first
        /// sequence's flag; each one is refreshed by its own SaveStatusChange handler.
        /// </summary>
        public bool HasProjectUnsavedChanges
        {
            get
            {
                return !_projectModel.Saved;
            }
        }

        public bool HasUnsavedChanges
        {
            get
            {
                return !_firstSequenceModel.Saved;
            }
        }

        private bool _hasFocus;

        public bool HasFocus
        {
            get
            {
                return _hasFocus;
            }
            set
            {
                // SetProperty returns true only when the value actually changed, so the combined
                // flag is announced only then.
                if (SetProperty(ref this._hasFocus, value))
                {
                    OnPropertyChanged("HasFocusOrIsHovered");
                }
            }
        }

        public bool HasFocusOrIsHovered
        {
            get
            {
                return _hasFocus || _isMouseOverItem;
            }
        }

        private bool _editModeActive;

        public bool EditModeActive
        {
            get
            {
                return this._editModeActive;
            }
            set
            {
                SetProperty(ref this._editModeActive, value);
            }
        }

        public string EditTempName { get; set; }

        public DelegateCommand<ITreeViewItem> DeleteChildCommand { get; set; }

        public DelegateCommand EditCommand { get; set; }

        public DelegateCommand EndEditCommand { get; set; }

        public DelegateCommand SetMouseOverItemTrueCommand { get; set; }
        public DelegateCommand SetMouseOverItemFalseCommand { get; set; }


        private IDialogService _dialogService;

        /// <summary>
        /// Raised to ask the owning selection view model to change its selection; the payload may
        /// be null to clear it.
        /// </summary>
        public event EventHandler<SelectionChangeReguestEventArgs> SelectionChangeRequestEvent;

        public ProjectItemViewModel(Project projectModel)
        {
            _projectModel = projectModel;

            DeleteChildCommand = new DelegateCommand<ITreeViewItem>(DeleteChildCommandExecute);

            EditCommand = new DelegateCommand(EditCommandExecute);

            EndEditCommand = new DelegateCommand(EndEditCommandExecute);

            SetMouseOverItemTrueCommand = new DelegateCommand(SetMouseOverItemTrueCommandExecute);
            SetMouseOverItemFalseCommand = new DelegateCommand(SetMouseOverItemFalseCommandExecute);

            this.SubSequences = new ObservableCollection<SequenceItemViewModel>();


            _projectModel.ProjectChange += ProjectModelOnProjectChange;
            _projectModel.SaveStatusChange += ProjectModelOnSaveStatusChange;

            RecreateViewModel();

            // Used only by DeleteChildCommandExecute to ask before a child sequence is deleted;
            // the main window is registered as the owner the dialog may attach to.
            _dialogService = new ZalleviaDialogService();
            _dialogService.RegisterPotentialOwner(Application.Current.MainWindow);
        }

        public void ModelUpdated()
        {
         
        }

        public void TriggerNameOnPropertyChanged()
        {
            this.OnPropertyChanged("Name");
        }

        /// <summary>
        /// Rebuilds SubSequences from scratch. The first sequence enumerated becomes FirstSequence
        /// and all others become children, so sequences A, B, C yield FirstSequence A and children
        /// B, C.
        /// </summary>
        private void RecreateViewModel()
        {
            this.SubSequences.Clear();
            bool first = true;
            foreach (var sequence in _projectModel.Sequences)
            {
                if (first)
                {
                    _firstSequenceModel = sequence;
                    first = false;
                }
                else
                {
                    this.SubSequences.Add(new SequenceItemViewModel(sequence));
                }
            }
            // Requires at least one sequence: with none, _firstSequenceModel is still null here
            // and this subscription throws a NullReferenceException.
            _firstSequenceModel.SaveStatusChange += FirstSequenceModelOnSaveStatusChange;
        }

        private void ProjectModelOnSaveStatusChange(object sender, bool b)
        {
            this.OnPropertyChanged("HasProjectUnsavedChanges");
        }

        private void FirstSequenceModelOnSaveStatusChange(object sender, bool b)
        {
            this.OnPropertyChanged("HasUnsavedChanges");
        }

        private void ProjectModelOnProjectChange(object sender, ProjectChangeEventArgs projectChangeEventArgs)
        {
            // An added sequence is always appended as a child, never made FirstSequence.
            if (projectChangeEventArgs.ChangeType == ListChangeType.Added)
            {
                this.SubSequences.Add(new SequenceItemViewModel(projectChangeEventArgs.Sequence));
                // A count of 1 means the project had only its first sequence before, so the new
                // child is pushed as the selection. With only A, adding B selects B, but adding C
                // afterwards does not.
                if(this.SubSequences.Count == 1)
                {
                    RaiseSelectedSequenceChanged(this.SubSequences.First());
                }
            }
            else if (projectChangeEventArgs.ChangeType == ListChangeType.Deleted)
            {
                foreach (var subSequence in this.SubSequences)
                {
                    if (subSequence.Model == projectChangeEventArgs.Sequence)
                    {
                        // Breaking straight after Remove stops the foreach from continuing over
                        // the modified collection, which would throw. Matching is by reference, so
                        // only the first match is removed.
                        this.SubSequences.Remove(subSequence);
                        break;
                    }
                }
            }
            else if (projectChangeEventArgs.ChangeType == ListChangeType.Update)
            {
                foreach (var subSequence in this.SubSequences)
                {
                    if (subSequence.Model == projectChangeEventArgs.Sequence)
                    {
                        subSequence.ModelUpdated();
                        break;
                    }
                }
            }
        }

        private void RaiseSelectedSequenceChanged(SequenceItemViewModel sequence)
        {
            SelectionChangeRequestEvent?.Invoke(this, new SelectionChangeReguestEventArgs(sequence));
        }

        private async void DeleteChildCommandExecute(ITreeViewItem childModel)
        {
            var result =
                await _dialogService.ShowMessageDialogAsync(string.Format(LanguageRes.DeleteSequenceConfirmDialogMessage, childModel.Name),
                    LanguageRes.DeleteSequenceConfirmDialogHeader, DialogButton.YesNo, DialogIcon.Question);

            if (result == DialogResult.Yes)
            {
                // SubSequences holds only SequenceItemViewModel, so the child is expected to be
                // one; its model is handed to the project for removal.
                var sequenceItemViewModel = childModel as SequenceItemViewModel;
                _projectModel.DeleteModule(sequenceItemViewModel.Model);

                // HasFocus is true when this project or one of its children is selected, so the
                // selection is cleared rather than left on a deleted row.
                if (HasFocus)
                {
                    RaiseSelectedSequenceChanged(null);
                }
            }
        }

        private void EditCommandExecute()
        {
            this.EditModeActive = true;
        }

        private void EndEditCommandExecute()
        {
            // Null or whitespace text keeps the existing project name. Edit mode ends either way,
            // and Name is re-announced because it is computed.
            if (!string.IsNullOrWhiteSpace(this.EditTempName))
            {
                this.ProjectModel.Name = this.EditTempName;
            }
            this.EditModeActive = false;
            this.OnPropertyChanged("Name");
        }

        private bool _isMouseOverItem;

        /// <summary>
        /// Hover has no bindable property of its own, so the combined flag is announced by hand on
        /// each enter and leave.
        /// </summary>
        private void SetMouseOverItemTrueCommandExecute()
        {
            _isMouseOverItem = true;
            this.OnPropertyChanged("HasFocusOrIsHovered");
        }

        private void SetMouseOverItemFalseCommandExecute()
        {
            _isMouseOverItem = false;
            this.OnPropertyChanged("HasFocusOrIsHovered");
        }
    }
}
