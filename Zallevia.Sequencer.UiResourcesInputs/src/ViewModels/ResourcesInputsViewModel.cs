/*
 * Drives the inputs list for the selected project, keeping one row view model per argument of the
 * project's Input resource type plus combo box items marking which value slots are still free.
 * Choosing a project rebuilds everything, and rows are added or removed only by the resource
 * type's change event, so the commands and the shared Add/Delete resource events just ask the
 * resource type to change. After each change, slot availability and 1-based row numbering are
 * recomputed, and selection changes are published to the rest of the application.
 */
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.UiSharedHelperClasses.Shared;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zallevia.Sequencer.Entities.Interface;

namespace Zallevia.Sequencer.UiResourcesInputs.ViewModels
{
    public class ResourcesInputsViewModel : BindableBase
    {

        private IEventAggregator _eventAggregator;
        private IProjectService _projectService;
        private Project _selectedProject;
        private ResourceTable _selectedProjectResourceTable;
        private ResourceType _resourceType;

        /// <summary>
        /// Value slots offered for inputs, keyed by one-based slot number; empty until a project is
        /// chosen.
        /// </summary>
        private Dictionary<int, string> _possibleInputValues;
        /// <summary>
        /// Combo box items in the same order as _possibleInputValues, so slot key k sits at
        /// position k-1.
        /// </summary>
        private ObservableCollection<ComboBoxIndexValueItem> _currentlyPossibleInputValues;

        private InputListElementViewModel _selectedInputListElementViewModel;

        public ObservableCollection<InputListElementViewModel> Inputs { get; set; }

        public InputListElementViewModel SelectedInput
        {
            get { return _selectedInputListElementViewModel; }
            set 
            { 
                // The selection is stored before slots are refreshed, so the newly selected row
                // keeps its own slot selectable; the model is then published, or null when the
                // selection is cleared.
                SetProperty(ref _selectedInputListElementViewModel, value); 
                UpdateCurrentSelectableInputValues();
                DeleteCommand.RaiseCanExecuteChanged();
                _eventAggregator.GetEvent<SelectedResourceChanged>()
                    .Publish(value?.Model as  IArgumentType);
            }
        }

        public ObservableCollection<ComboBoxIndexValueItem> CurrentlyPossibleInputValues
        {
            get { return _currentlyPossibleInputValues; }
        }

        public DelegateCommand AddCommand { get; set; }
        public DelegateCommand DeleteCommand { get; set; }


        public ResourcesInputsViewModel(IEventAggregator eventAggregator, IProjectService projectService)
        {
            _eventAggregator = eventAggregator;
            Inputs = new ObservableCollection<InputListElementViewModel>();

            _currentlyPossibleInputValues = new ObservableCollection<ComboBoxIndexValueItem>();
            _possibleInputValues = new Dictionary<int, string>();
            SetupCurrentSelectableInputValues();

            _projectService = projectService;
            // Starts with no project, which only clears the rows; with no resource type yet,
            // nothing is unsubscribed.
            RecreateViewModel(null);

            AddCommand = new DelegateCommand(AddCommandExcute);
            DeleteCommand = new DelegateCommand(DeleteCommandExecute);

            _eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(RecreateViewModel);

            _eventAggregator.GetEvent<AddResourceEvent>().Subscribe(AddResourceEventHandler);
            _eventAggregator.GetEvent<DeleteResourceEvent>().Subscribe(DeleteResourceEventHandler);
        }

        private Dictionary<int, string> GetPossibleValues()
        {
            ValueResourceType vals;
            // Reads the Input entry of the project's value table; its dictionary becomes the full
            // set of slots.
            _selectedProject.ValueTable.GetArguments("Input", out vals);
            return vals.ValueDictionary;
        }


        private void AddCommandExcute()
        {
            var input = -1;
            // The new row is added by the ResourceTypeChange Added event, not here.
            _resourceType.AddArgument(out input);
        }

        private void DeleteCommandExecute()
        {
            if (_selectedInputListElementViewModel != null) 
            {
                // ValueIndex + 1 turns the zero-based slot back into the model Index that the
                // resource type deletes by; the row itself is removed only by the Deleted branch
                // of the change handler.
                _resourceType.DeleteArgument(_selectedInputListElementViewModel.ValueIndex + 1);
            }
            SelectedInput = null;
        }


        private void AddResourceEventHandler(ArgumentTypes resourceType)
        {
            // The shared add and delete events carry a resource kind; only the Input kind is
            // handled here, by running the same command as the button.
            if (ArgumentTypes.Input == resourceType)
            {
                AddCommand.Execute();
            }
        }

        private void DeleteResourceEventHandler(ArgumentTypes resourceType)
        {
            if (ArgumentTypes.Input == resourceType)
            {
                DeleteCommand.Execute();
            }
        }




        private void SetupCurrentSelectableInputValues()
        {
            _currentlyPossibleInputValues.Clear();
            foreach (var possibleInput in _possibleInputValues)
            {
                _currentlyPossibleInputValues.Add(new ComboBoxIndexValueItem(possibleInput.Value));
            }
        }

        private void RecreateViewModel(Project selectedProject)
        {
            // Detaches from the previous project's resource type first; otherwise its later
            // changes would still add or remove rows here.
            if (_resourceType != null)
            {
                _resourceType.ResourceTypeChange -= ResourceTypeOnResourceTypeChange;
            }
            _selectedProjectResourceTable = null;
            _selectedProject = selectedProject;

            Inputs.Clear();
            if (_selectedProject != null)
            {
                _possibleInputValues = GetPossibleValues();
                // Rebuilds the combo box items before any rows exist, because availability updates
                // index into that list.
                SetupCurrentSelectableInputValues();

                _selectedProjectResourceTable = _selectedProject.ResourceTable;
                _selectedProjectResourceTable.GetArgumentList("Input", out _resourceType);
                var inputModels = _resourceType.ArgumentList;
                Console.WriteLine("arguments "+inputModels.Count());
                _resourceType.ResourceTypeChange += ResourceTypeOnResourceTypeChange;

                var count = 1;
                foreach (var inputModel in inputModels)
                {
                    Console.WriteLine("added "+inputModel.Name);
                    AddInputViewModel((Input)inputModel, _resourceType);
                    count++;
                }
                // Rows were added without refreshing slots, so availability is computed once for
                // the whole set here.
                UpdateCurrentSelectableInputValues();
            }
            // Rows were created with zero-based positions; this renumbers them from 1, and also
            // runs when no project is selected.
            UpdateDisplayNumbering();
        }

        private void ResourceTypeOnResourceTypeChange(object senderObject, ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            if (resourceTypeChangeEventArgs.ChangeType==ListChangeType.Added)
            {
                AddInputViewModel((Input)resourceTypeChangeEventArgs.ArgumentType, _resourceType);
                UpdateCurrentSelectableInputValues();
                UpdateDisplayNumbering();
            }

            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Deleted)
            {
                RemoveInputViewModel((Input)resourceTypeChangeEventArgs.ArgumentType);
                UpdateCurrentSelectableInputValues();
                UpdateDisplayNumbering();
            }
        }

        private void AddInputViewModel(Input inputModel, ResourceType resourceType)
        {
            // Inputs.Count gives a zero-based position, such as 2 for the third row;
            // UpdateDisplayNumbering later turns it into 3.
            var inputListElementViewModel = new InputListElementViewModel(inputModel, resourceType, Inputs.Count);
            // When a row's slot changes, availability is recomputed so the freed slot reopens and
            // the new one closes for the other rows.
            inputListElementViewModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "ValueIndex")
                {
                    UpdateCurrentSelectableInputValues();
                }
            };

            Inputs.Add(inputListElementViewModel);
        }

        private void RemoveInputViewModel(Input inputModel)
        {
            foreach (var inputViewModel in Inputs)
            {
                if (inputViewModel.Model == inputModel)
                {
                    Inputs.Remove(inputViewModel);
                    // Returning right after the removal keeps the foreach from advancing over a
                    // collection it has just changed, which would throw.
                    return;
                }
            }
        }


        private void UpdateCurrentSelectableInputValues()
        {
            foreach (var possibleInput in _possibleInputValues)
            {
                // A slot counts as taken when any argument of the resource type already uses it as
                // its one-based Index.
                var alreadyExists = _resourceType.ArgumentList.Any(argType => argType.Index == possibleInput.Key);
                if (alreadyExists)
                {
                    // The selected row's own slot stays selectable so its combo box can still show
                    // it. For example, with slots 1 and 2 both used and the selected row at
                    // ValueIndex 0, slot 1 stays selectable and slot 2 does not.
                    if (SelectedInput?.ValueIndex + 1 == possibleInput.Key)
                    {
                        alreadyExists = false;
                    }
                }
                // Relies on slot keys running 1..n in dictionary order, matching the list built in
                // SetupCurrentSelectableInputValues.
                _currentlyPossibleInputValues[possibleInput.Key - 1].IsSelectable = !alreadyExists;
            }
        }

        private void UpdateDisplayNumbering()
        {
            // Numbers rows from 1 in their current list order, which closes gaps left by a
            // deletion.
            var count = 1;
            foreach (var input in Inputs)
            {
                input.DisplayIndex = count;
                count++;
            }
        }


    }
}
