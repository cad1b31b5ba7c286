using System;
using System.Collections.ObjectModel;
using System.Linq;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.Shared.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.UiSequence.ViewModels
{
    /// <summary>
    /// Mirrors the lines of the selected sequence as numbered rows. Commands only change the model.
    /// The rows follow through the sequence's SequenceChange event, so rows are never added or
    /// removed here directly on a command.
    /// </summary>
    public class SequenceViewModel : BindableBase
    {
        #region fields

        private IEventAggregator _eventAggregator;
        private IProjectService _projectService;

        private Entities.ProgramElements.Sequence _selectedSequence;
        private SequenceLineViewModel _selectedSequenceLine;

        #endregion fields

        #region properties

        /// <summary>
        /// getter and setter for the sequence lines
        /// </summary>
        public ObservableCollection<SequenceLineViewModel> SequenceLines { get; set; }

        /// <summary>
        /// Gets/Sets the currently selected sequence line.
        /// </summary>
        public SequenceLineViewModel SelectedSequenceLine
        {
            get { return _selectedSequenceLine; }
            set
            {
                // SetProperty returns false when the same row is assigned again, so the flags and
                // the delete state are only refreshed on a real change.
                if (SetProperty(ref _selectedSequenceLine, value))
                {
                    UpdateSelectionFlags();
                    DeleteCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ObservableCollection<string> ValuesBoolean { get; set; }

        #endregion properties

        #region commands

        /// <summary>
        /// AddCommand to add a new sequence line.
        /// </summary>
        public DelegateCommand AddCommand { get; set; }

        /// <summary>
        /// DeletCommand which represents the action you are taking when you interact with the appropriate UI element.
        /// </summary>
        public DelegateCommand DeleteCommand { get; set; }

        #endregion commands


        /// <summary>
        /// Construcotr of the SequenceViewModel
        /// </summary>
        /// <param name="eventAggregator">
        /// The eventAggregator  is a mediator for the event of object.
        /// It enables you to subscribe to and publish to events by only having to pass around a reference
        /// to an aggregator sevice object.</param>
        /// <param name="projectService">
        /// The projectService is interface for generalizing the projectService. he projectService
        /// includes methods for creating, deleting, loading, saving a project. It also contains a references
        /// for the localization (ILocalization _localization) and the Validator(IValidator _validator).
        /// </param>
        public SequenceViewModel(IEventAggregator eventAggregator, IProjectService projectService)
        {
            _eventAggregator = eventAggregator;
            _projectService = projectService;

            SequenceLines = new ObservableCollection<SequenceLineViewModel>();
            AddCommand = new DelegateCommand(AddCommandExecute, AddCommandCanExecute);
            DeleteCommand = new DelegateCommand(DeleteCommandExecute, DeleteCommandCanExecute);

            #region for seemless autcompletion

            ValuesBoolean = new ObservableCollection<string>();
            SetupValuesBoolean();

            #endregion
            // Subscribed last, because the handler uses the collections and commands created
            // above. With Prism's default options the handler runs on the publisher's thread.
            _eventAggregator.GetEvent<SelectedSequenceChangedEvent>().Subscribe(SelectedSequenceChangedHandler);

        }

        /// <summary>
        /// Recreates the view model.
        /// </summary>
        /// <param name="selectedSequence">The selected sequence.</param>
        private void RecreateViewModel(Entities.ProgramElements.Sequence selectedSequence)
        {
            SequenceLines.Clear();

            // Detach from the previous sequence before switching; otherwise its changes would keep
            // adding or removing rows in this list.
            if (_selectedSequence != null)
            {
                _selectedSequence.SequenceChange -= SelectedSeqenceOnSequenceChange;
            }

            _selectedSequence = selectedSequence;
            // The field is set directly, so the setter's flag update and command refresh do not
            // run; the command state is refreshed by hand below.
            _selectedSequenceLine = null;

            DeleteCommand.RaiseCanExecuteChanged();
            AddCommand.RaiseCanExecuteChanged();

            if (selectedSequence == null)
            {
                return;
            }

            //------------------------------------------------
            // itemsource for table
            //------------------------------------------------
            var sLines = selectedSequence.SequenceLines;
            // Row numbers are 1-based. Each added row also becomes the selection, so a sequence
            // with 3 lines shows rows 1 to 3 with row 3 selected.
            int index = 1;
            foreach (var sLine in sLines)
            {
                AddSequenceLineViewModel(sLine, index);
                index++;
            }

            //------------------------------------------------
            // add change subscription
            //------------------------------------------------
            selectedSequence.SequenceChange += SelectedSeqenceOnSequenceChange;
        }

        private void SelectedSeqenceOnSequenceChange(object sender, SequenceChangeEventArgs sequenceChangeEventArgs)
        {
            if (sequenceChangeEventArgs.ChangeType == ListChangeType.Added)
            {
                // A new line is always appended as the last row.
                AddSequenceLineViewModel(sequenceChangeEventArgs.SequenceLine, SequenceLines.Count + 1);
            }
            else if (sequenceChangeEventArgs.ChangeType == ListChangeType.Deleted)
            {
                DeleteSequenceLineViewModel(sequenceChangeEventArgs.SequenceLine);
            }

            // Renumbers after every change; removing row 2 of 4 leaves rows 1, 2, 3.
            UpdateRowDisplayIndices();
        }

        /// <summary>
        /// Adds the Sequence Line view model.
        /// </summary>
        /// <param name="sequenceLine">The sequence line.</param>
        private void AddSequenceLineViewModel(SequenceLine sequenceLine, int index)
        {
            var sequenceLineViewModel = new SequenceLineViewModel(sequenceLine, _selectedSequence, index);
            SequenceLines.Add(sequenceLineViewModel);
            // Going through the property, so the new row gets IsSelected and the delete command
            // re-evaluates.
            SelectedSequenceLine = sequenceLineViewModel;
        }

        /// <summary>
        /// Deletes the Sequence Line view model.
        /// </summary>
        /// <param name="sequenceLine">The sequence line.</param>
        private void DeleteSequenceLineViewModel(SequenceLine sequenceLine)
        {
            foreach (var sequenceLineViewModel in SequenceLines)
            {
                // Matches by reference and removes only the first matching row.
                if (sequenceLineViewModel.Model == sequenceLine)
                {
                    SequenceLines.Remove(sequenceLineViewModel);
                    // Stop right after Remove; continuing the foreach over the changed collection
                    // would throw InvalidOperationException.
                    return;
                }
            }
        }

        #region command handler

        /// <summary>
        /// Handler for the DeleteCommand
        /// If the command is executing, the selected sequence line will be removed from the selected sequence.
        /// </summary>
        private void DeleteCommandExecute()
        {
            // Needs a selected line, which DeleteCommandCanExecute ensures; the row leaves the
            // list through the Remove change event.
            _selectedSequence.DeleteModule(SelectedSequenceLine.Model);
        }

        /// <summary>
        /// Checks, if the delete command can be issued.
        /// The DeleteCommand can only be called, if a sequence and a sequence line are selected.
        /// </summary>
        /// <returns>Returns true, if a sequence line is selected.</returns>
        private bool DeleteCommandCanExecute()
        {
            return _selectedSequence != null && SelectedSequenceLine != null;
        }

        /// <summary>
        /// Handler for the AddCommand
        /// If the command is executing, a new step will be added to the end of the selected sequence.
        /// </summary>
        private void AddCommandExecute()
        {
            // The name comes from the current row count: with 3 rows the new step is "Step 4". Its
            // row and selection come from the Add change event.
            _selectedSequence.AddSequence("Step " + (SequenceLines.Count + 1));
        }

        /// <summary>
        /// Checks if the add command can be issued.
        /// The AddCommand can only called, if the  valid _selectedSequence object is available
        /// </summary>
        /// <returns></returns>
        private bool AddCommandCanExecute()
        {
            return _selectedSequence != null;
        }

        #endregion command handler

        #region Private Helpers

        private void SetupValuesBoolean()
        {
            ValuesBoolean.Clear();
            ValuesBoolean.Add("true");
            ValuesBoolean.Add("false");
        }
        /// <summary>
        /// Updates the selection flags of all SequenceLineViewModels.
        /// </summary>
        private void UpdateSelectionFlags()
        {
            // Leaves exactly one row with IsSelected set, or none when the selection is null.
            foreach (var sequenceLineViewModel in SequenceLines)
            {
                if (sequenceLineViewModel == _selectedSequenceLine)
                {
                    SelectedSequenceLine.IsSelected = true;
                }
                else
                {
                    sequenceLineViewModel.IsSelected = false;
                }
            }
        }

        #endregion Private Helpers

        /// <summary>
        /// Event Handler gets called when the selected sequence has been changed
        /// Eventlistener for the PubSubevent mechanism
        /// </summary>
        /// <param name="sequence">The selected sequence</param>
        private void SelectedSequenceChangedHandler(Entities.ProgramElements.Sequence sequence)
        {
            RecreateViewModel(sequence);
        }

        private void UpdateRowDisplayIndices()
        {
            // Starts at 0 and increments before assigning, giving the same 1-based numbers as on
            // rebuild.
            int index = 0;
            foreach (var sequenceLine in SequenceLines)
            {
                index++;
                sequenceLine.DisplayIndex = index;
            }
        }
    }


}
