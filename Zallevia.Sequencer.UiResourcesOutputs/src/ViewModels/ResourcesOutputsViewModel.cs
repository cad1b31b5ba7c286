/*
 * Keeps a list of output rows in step with the selected project's Output resource type. On a
 * project change, RecreateViewModel detaches from the old resource type. It then reads the
 * possible values from the value table and the outputs from the resource table, builds one row per
 * output and subscribes to the type's change event. Add and delete requests go to the resource
 * type, and rows appear or vanish only when its Added or Deleted event comes back. After each
 * change, combo box entries already taken by another output are made unselectable, and rows are
 * renumbered from 1.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.UiSharedHelperClasses.Shared;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.UiResourcesOutputs.ViewModels
{
    public class ResourcesOutputsViewModel : BindableBase
    {
        /// <summary>
        /// reference to the current event aggregator
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// reference to the current project service
        /// </summary>
        private IProjectService _projectService;

		/// <summary>
		/// reference to the currently selected project
		/// </summary>
		private Project _selectedProject;

		/// <summary>
		/// local reference to the currently selected project ResourceTable
		/// </summary>
		private ResourceTable _selectedProjectResourceTable;

        /// <summary>
        /// local reference to the cuyrrently selected outputs ResourceType
        /// </summary>
        private ResourceType _resourceType;

        /// <summary>
        /// Maps one-based output indices to their display strings from the project's value table.
        /// It is empty until a project is selected.
        /// </summary>
        private Dictionary<int, string> _possibleOutputValues;

        /// <summary>
        /// Holds "false" then "true", so their positions 0 and 1 line up with DefaultValue.
        /// </summary>
        private ObservableCollection<string> _possibleOutputDefaultValues;

        /// <summary>
        /// Holds one item per entry of _possibleOutputValues in dictionary order.
        /// UpdateCurrentSelectableOutputValues reaches items by Key - 1, which only lines up when
        /// the keys run from 1 to n in that order.
        /// </summary>
        private ObservableCollection<ComboBoxIndexValueItem> _currentlyPossibleOutputValues;

        private OutputListElementViewModel _selectedOutputListElementViewModel;

        /// <summary>
        /// The current value table entries for the outputs
        /// </summary>
        public ObservableCollection<OutputListElementViewModel> Outputs { get; set; }

        public OutputListElementViewModel SelectedOutput
        {
            get => _selectedOutputListElementViewModel;
            set
            {
                // The selection is stored first, so the selectability pass below keeps the newly
                // selected row's own index selectable. Clearing the selection publishes nothing.
                SetProperty(ref _selectedOutputListElementViewModel, value);
                UpdateCurrentSelectableOutputValues();
                DeleteCommand.RaiseCanExecuteChanged();
                if (value != null)
                    _eventAggregator.GetEvent<Shared.Events.SelectedResourceChanged>().Publish(value.Model);
            }
        }

        public ObservableCollection<ComboBoxIndexValueItem> CurrentlyPossibleOutputValues => _currentlyPossibleOutputValues;

        public ObservableCollection<string> PossibleOutputDefaultValues => _possibleOutputDefaultValues;

        public DelegateCommand AddCommand { get; set; }

        public DelegateCommand DeleteCommand { get; set; }

		public ResourcesOutputsViewModel(IEventAggregator eventAggregator, IProjectService projectService)
        {
            _eventAggregator = eventAggregator;

            Outputs = new ObservableCollection<OutputListElementViewModel>();

            _possibleOutputValues = new Dictionary<int, string>();

            _currentlyPossibleOutputValues = new ObservableCollection<ComboBoxIndexValueItem>();
            // The dictionary is still empty here, so this yields no items. The list is rebuilt
            // once a project arrives.
            SetupCurrentSelectableOutputValues();

            _projectService = projectService;

            _possibleOutputDefaultValues = new ObservableCollection<string>();
            SetupPossibleOutputDefaultValues();

            // Starts with no project, which leaves Outputs empty. Real data comes with
            // SelectedProjectChangedEvent.
            RecreateViewModel(null);

            AddCommand = new DelegateCommand(AddCommandExcute);
            DeleteCommand = new DelegateCommand(DeleteCommandExecute);

            // Add and delete requests published by other modules run the same commands, but only
            // when they are for outputs.
            _eventAggregator.GetEvent<Shared.Events.AddResourceEvent>().Subscribe(AddResourceEventHandler);
            _eventAggregator.GetEvent<Shared.Events.DeleteResourceEvent>().Subscribe(DeleteResourceEventHandler);
            _eventAggregator.GetEvent<Shared.Events.SelectedProjectChangedEvent>().Subscribe(RecreateViewModel);
        }

        /// <summary>
        /// Needs _selectedProject to be set and returns the value dictionary registered under the
        /// Output name.
        /// </summary>
        private Dictionary<int , string> GetPossibleValues()
        {
            ValueResourceType outputResource;
            _selectedProject.ValueTable.GetArguments(nameof(Output), out outputResource);
            return outputResource.ValueDictionary;
        }

		/// <summary>
		/// handles adding outputs
		/// </summary>
		private void AddCommandExcute()
		{
		    int outputIndexNumber = 0;
		    // No row is added here; the resource type's Added change event adds it.
		    _resourceType.AddArgument(out outputIndexNumber);
		}

        private void DeleteCommandExecute()
        {
            // The model index is one-based, so ValueIndex + 1 is passed. The row itself is removed
            // later by the Deleted event, and the selection is cleared even when nothing was
            // selected.
            if(_selectedOutputListElementViewModel != null)
                _resourceType.DeleteArgument(_selectedOutputListElementViewModel.ValueIndex + 1);
            SelectedOutput = null;

        }

        private void AddResourceEventHandler(ArgumentTypes resourceType)
        {
            if (resourceType == ArgumentTypes.Output)
                AddCommand.Execute();
        }

        private void DeleteResourceEventHandler(ArgumentTypes resourceType)
        {
            if (resourceType == ArgumentTypes.Output)
                DeleteCommand.Execute();
        }

        private void SetupCurrentSelectableOutputValues()
        {
            // Builds one item per possible value from scratch. Selectability is set afterwards by
            // UpdateCurrentSelectableOutputValues.
            _currentlyPossibleOutputValues.Clear();
            foreach (var possibleValue in _possibleOutputValues)
            {
                _currentlyPossibleOutputValues.Add(new ComboBoxIndexValueItem(possibleValue.Value));
            }
        }

        private void SetupPossibleOutputDefaultValues()
        {
            _possibleOutputDefaultValues.Clear();
            _possibleOutputDefaultValues.Add("false");
            _possibleOutputDefaultValues.Add("true");
        }

        private void RecreateViewModel(Project selectedProject)
        {
            // Unsubscribes from the previous project's resource type so that its later changes no
            // longer add or remove rows here.
            if (_resourceType != null)
                _resourceType.ResourceTypeChange -= ResourceTypeOnResourceTypeChange;

            _selectedProjectResourceTable = null;
            _selectedProject = selectedProject;
            Outputs.Clear();

            if (_selectedProject != null)
            {
                // The possible values and combo items must exist before the rows are built and
                // before the final selectability pass indexes them.
                _possibleOutputValues = GetPossibleValues();
                SetupCurrentSelectableOutputValues();
                _selectedProjectResourceTable = _selectedProject.ResourceTable;
                _selectedProjectResourceTable.GetArgumentList(nameof(Output), out _resourceType);

                var outputs = _resourceType.ArgumentList;
                Console.WriteLine("arguments "+ outputs.Count());
                // Rows for existing outputs are added directly in the loop below rather than
                // through Added events, which only cover later changes.
                _resourceType.ResourceTypeChange += ResourceTypeOnResourceTypeChange;

                foreach (var output in outputs)
                {
                    Console.WriteLine("added "+ output.Name);
                    AddOutputViewModel((Entities.Logic.Type.Output)output , _resourceType);
                }

                UpdateCurrentSelectableOutputValues();
            }
            // Also runs for a null project, where Outputs is empty and nothing is renumbered.
            UpdateDisplayNumbering();
        }

        /// <summary>
        /// Change types other than Added and Deleted are ignored. After either of these,
        /// selectability and numbering are refreshed.
        /// </summary>
        private void ResourceTypeOnResourceTypeChange(object senderObject, ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Added)
            {
                AddOutputViewModel((Output)resourceTypeChangeEventArgs.ArgumentType, _resourceType);
                UpdateCurrentSelectableOutputValues();
                UpdateDisplayNumbering();
            }

            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Deleted)
            {
                RemoveOutputViewModel((Output)resourceTypeChangeEventArgs.ArgumentType);
                UpdateCurrentSelectableOutputValues();
                UpdateDisplayNumbering();
            }
        }

        private void AddOutputViewModel(Output outputModel, ResourceType resourceType)
        {
            // Outputs.Count is only a provisional display index. For example, the third row gets 2
            // here and UpdateDisplayNumbering then sets it to 3.
            var outputViewModel = new OutputListElementViewModel(outputModel, resourceType, Outputs.Count);
            // Editing a row's ValueIndex frees one index and takes another, so selectability is
            // recomputed.
            outputViewModel.PropertyChanged += (sender, args) =>
            {
                if(args.PropertyName == "ValueIndex")
                    UpdateCurrentSelectableOutputValues();
            };
            Outputs.Add(outputViewModel);
        }

        private void RemoveOutputViewModel(Output outputModel)
        {
            // Rows are matched by reference and only the first match is removed. Returning right
            // after Remove stops the loop from continuing over the changed collection.
            foreach (var outputViewModel in Outputs)
            {
                if (outputViewModel.Model == outputModel)
                {
                    Outputs.Remove(outputViewModel);
                    return;
                }
            }
        }

        /// <summary>
        /// Example: with keys 1 to 4, outputs at indices 1 and 3, and the selected output at index
        /// 3, entry 1 becomes unselectable while 2, 3 and 4 stay selectable.
        /// </summary>
        private void UpdateCurrentSelectableOutputValues()
        {
            foreach (var possibleOutput in _possibleOutputValues)
            {
                var isUsed = _resourceType.ArgumentList.Any(argType => argType.Index == possibleOutput.Key);
                if (isUsed)
                {
                    // With no selection the nullable comparison is false, so a used index stays
                    // unselectable.
                    if (SelectedOutput?.ValueIndex + 1 == possibleOutput.Key)
                        isUsed = false;
                }

                _currentlyPossibleOutputValues[possibleOutput.Key - 1].IsSelectable = !isUsed;
            }
        }

        private void UpdateDisplayNumbering()
        {
            // Display numbers start at 1 and follow the current order of Outputs.
            var count = 1;
            foreach (var outputViewModel in Outputs)
            {
                outputViewModel.DisplayIndex = count;
                count++;
            }
        }
    }
}
