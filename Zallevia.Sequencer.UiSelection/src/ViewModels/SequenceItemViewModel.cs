/*
 * Presents one Sequence as a child row under a project row in the tree. Its name and unsaved flag
 * come straight from the model and are re-announced when the model raises SequenceChange or
 * SaveStatusChange. Inline renaming copies the current name into EditTempName, then writes
 * non-blank text back to the model's VisibleName. The row has no children, and its delete-child
 * command does nothing.
 */
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.ProgramElements;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.ObjectModel;

namespace Zallevia.Sequencer.UiSelection.ViewModels
{
    public class SequenceItemViewModel: BindableBase, ITreeViewItem
    {
        private Sequence _model;

        public Sequence Model
        {
            get
            {
                return _model;
            }
        }

        public string Name
        {
            get
            {
                return _model.VisibleName;
            }
        }

        /// <summary>
        /// Created empty here; a sequence row has no children of its own.
        /// </summary>
        public ObservableCollection<SequenceItemViewModel> SubSequences { get; set; }
        public bool IsProject { get { return false; } }
        public bool IsSequence { get { return true; } }

        public bool HasUnsavedChanges
        {
            get
            {
                return !_model.Saved;
            }
        }

        public bool HasProjectUnsavedChanges
        {
            get
            {
                // A sequence row never flags project-level changes; only ProjectItemViewModel
                // reports those.
                return false;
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
                // The combined flag is announced only when focus really changes, since SetProperty
                // returns false for an equal value.
                if (SetProperty(ref _hasFocus, value))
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

        public SequenceItemViewModel(Sequence model)
        {
            _model = model;
            // The model holds these handlers, so Name and HasUnsavedChanges follow the model
            // without polling.
            _model.SequenceChange += ModelOnSequenceChange;
            _model.SaveStatusChange += ModelOnSaveStatusChange;
            SubSequences = new ObservableCollection<SequenceItemViewModel>();
            // Sequence rows have no children, so this command does nothing.
            DeleteChildCommand = new DelegateCommand<ITreeViewItem>(item => { });

            EditCommand = new DelegateCommand(EditCommandExecute);

            EndEditCommand = new DelegateCommand(EndEditCommandExecute);

            SetMouseOverItemTrueCommand = new DelegateCommand(SetMouseOverItemTrueCommandExecute);
            SetMouseOverItemFalseCommand = new DelegateCommand(SetMouseOverItemFalseCommandExecute);
        }

        public void ModelUpdated()
        {
            Console.WriteLine("Model updated");
        }

        private void EditCommandExecute()
        {
            // Seeding EditTempName with the current name means that confirming without typing
            // writes the same name back.
            EditTempName = this.Name;
            this.EditModeActive = true;
        }

        private void EndEditCommandExecute()
        {
            // Edit mode ends even when the text is blank. Null or whitespace keeps the old
            // VisibleName, and Name is re-announced in both cases.
            this.EditModeActive = false;

            if (!string.IsNullOrWhiteSpace(this.EditTempName))
            {
                this._model.VisibleName = this.EditTempName;
            }
            
            this.OnPropertyChanged("Name");
        }

        private bool _isMouseOverItem;

        private void SetMouseOverItemTrueCommandExecute()
        {
            _isMouseOverItem = true;
            // Hover has no property of its own, so the combined flag is announced by hand.
            this.OnPropertyChanged("HasFocusOrIsHovered");
        }

        private void SetMouseOverItemFalseCommandExecute()
        {
            _isMouseOverItem = false;
            this.OnPropertyChanged("HasFocusOrIsHovered");
        }

        private void ModelOnSequenceChange(object sender, SequenceChangeEventArgs sequenceChangeEventArgs)
        {
            // Every SequenceChange, whatever its kind, is treated as a possible name change.
            this.OnPropertyChanged("Name");
        }

        private void ModelOnSaveStatusChange(object sender, bool b)
        {
            this.OnPropertyChanged("HasUnsavedChanges");
        }
    }
}
