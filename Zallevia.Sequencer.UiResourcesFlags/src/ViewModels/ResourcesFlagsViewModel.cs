/*
 * Keeps a list of flag rows in step with the Flag resource type of the selected project. On each
 * project change it unhooks from the old resource type, fetches the Flag list from the new
 * project's resource table, builds one row per flag and subscribes to ResourceTypeChange, after
 * which rows are added or removed only through that event. Add and delete requests, from the
 * commands or from the shared resource events filtered to flags, act on the model. Selecting a row
 * publishes its Flag through SelectedResourceChanged.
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
using Zallevia.Sequencer.Shared.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.UiResourcesFlags.ViewModels
{
    public class ResourcesFlagsViewModel : BindableBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IProjectService _projectService;
        private Project _selectedProject;

        private ResourceTable _selectedProjectResourceTable;


        /// <summary>
        /// Null until a project is selected; AddCommandExcute and DeleteCommandExecute use it
        /// without a check, so they require a selected project.
        /// </summary>
        private ResourceType _resourceType;


        private ObservableCollection<string> _possibleFlagDefaultValues;

        private FlagListElementViewModel _selectedFlagListElementViewModel;


        public ObservableCollection<FlagListElementViewModel> Flags { get; set; }

        public FlagListElementViewModel SelectedFlag
        {
            get { return _selectedFlagListElementViewModel; }
            set
            {
                SetProperty(ref _selectedFlagListElementViewModel, value);
                DeleteCommand.RaiseCanExecuteChanged();
                // Clearing the selection publishes nothing; only a non-null row sends its Flag
                // model.
                if (value != null)
                {
                    _eventAggregator.GetEvent<SelectedResourceChanged>().Publish(value.Model);
                }
            }
        }

        public ObservableCollection<string> PossibleFlagDefaultValues
        {
            get { return _possibleFlagDefaultValues; }
        }

        public DelegateCommand AddCommand { get; set; }
        public DelegateCommand DeleteCommand { get; set; }


        public ResourcesFlagsViewModel(IEventAggregator eventAggregator,IProjectService projectService)
        {
            _eventAggregator = eventAggregator;
            Flags = new ObservableCollection<FlagListElementViewModel>();
            _projectService = projectService;
            _possibleFlagDefaultValues = new ObservableCollection<string>();
            SetupPossibleFlagDefaultValues();
            // Starts with no project, which leaves Flags empty and _resourceType null until
            // SelectedProjectChangedEvent delivers one.
            RecreateViewModel(null);

            AddCommand = new DelegateCommand(AddCommandExcute);
            DeleteCommand = new DelegateCommand(DeleteCommandExecute);
            _eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(RecreateViewModel);
            _eventAggregator.GetEvent<AddResourceEvent>().Subscribe(AddResourceEventHandler);
            _eventAggregator.GetEvent<DeleteResourceEvent>().Subscribe(DeleteResourceEventHandler);
        }

        /// <summary>
        /// Flags is not touched here; rows are added only in the ResourceTypeChange handler.
        /// </summary>
        private void AddCommandExcute()
        {
            var index = 0;
            _resourceType.AddArgument(out index);
            Console.WriteLine("index: " + index);
        }

        private void DeleteCommandExecute()
        {
            if (_selectedFlagListElementViewModel != null)
            {
                _resourceType.DeleteArgument(_selectedFlagListElementViewModel.Index);
                Console.WriteLine("index: " + _selectedFlagListElementViewModel.Index);
            }
            // The selection is cleared even when nothing was selected; the row itself is removed
            // by the Deleted change handler.
            SelectedFlag = null;
        }

        /// <summary>
        /// The shared add and delete events carry the resource kind, so only ArgumentTypes.Flag is
        /// acted on here and other kinds are ignored.
        /// </summary>
        private void AddResourceEventHandler(ArgumentTypes resourceType)
        {
            if (resourceType == ArgumentTypes.Flag)
            {
                AddCommand.Execute();
            }
        }

        private void DeleteResourceEventHandler(ArgumentTypes resourceType)
        {
            if (resourceType == ArgumentTypes.Flag)
            {
                DeleteCommand.Execute();
            }
        }


        /// <summary>
        /// Index 0 is "false" and index 1 is "true", matching the 0/1 encoding of
        /// FlagListElementViewModel.DefaultValue.
        /// </summary>
        private void SetupPossibleFlagDefaultValues()
        {
            _possibleFlagDefaultValues.Clear();
            _possibleFlagDefaultValues.Add("false");
            _possibleFlagDefaultValues.Add("true");
        }

        private void RecreateViewModel(Project selectedProject)
        {
            // Unsubscribe from the previous project's resource type first so its changes no longer
            // reach this list after switching.
            if (_resourceType != null)
            {
                _resourceType.ResourceTypeChange -= ResourceTypeOnResourceTypeChange;
            }

            _selectedProjectResourceTable = null;

            _selectedProject = selectedProject;

            Flags.Clear();
            if (_selectedProject != null)
			{
				string lsttype = "Flag";

				_selectedProjectResourceTable = _selectedProject.ResourceTable;
				_selectedProjectResourceTable.GetArgumentList(lsttype, out _resourceType);

				IEnumerable<IArgumentType> argumentList = _resourceType.ArgumentList;
				Console.WriteLine("arguments " + argumentList.Count());

				_resourceType.ResourceTypeChange += ResourceTypeOnResourceTypeChange;

				foreach (IArgumentType argument in argumentList)
				{
					Console.WriteLine("added " + argument.Name);
					// The cast requires every argument in the Flag list to be a Flag; rows get
					// display numbers 1, 2, 3 in list order.
					AddFlagViewModel((Flag)argument);
				}
			}
        }

        private void ResourceTypeOnResourceTypeChange(object senderObject, ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Added)
            {
                AddFlagViewModel((Flag)resourceTypeChangeEventArgs.ArgumentType);
                UpdateDisplayNumbering();
            }
            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Deleted)
            {
                RemoveFlagViewModel((Flag)resourceTypeChangeEventArgs.ArgumentType);
                UpdateDisplayNumbering();
            }
        }

        private void AddFlagViewModel(Flag flagModel)
        {
            // New rows go at the end, numbered one past the current count, so the third row gets 3
            // when two already exist.
            var model = new FlagListElementViewModel(flagModel, Flags.Count+1);
            Flags.Add(model);
        }

        private void RemoveFlagViewModel(Flag flagModel)
        {
            foreach (FlagListElementViewModel flagListElementViewModel in Flags)
            {
                // Matches by model reference; the first match is removed and the loop exits at
                // once, so the collection is not enumerated after being changed.
                if (flagListElementViewModel.Model == flagModel)
                {
                    Flags.Remove(flagListElementViewModel);
                    return;
                }
            }
        }

        /// <summary>
        /// Renumbers all rows 1..n in list order so a deletion closes the gap, e.g. rows 1, 3
        /// become 1, 2 after row 2 is removed.
        /// </summary>
        private void UpdateDisplayNumbering()
        {
            int displayIndex = 1;
            foreach (FlagListElementViewModel flagListElementViewModel in Flags)
            {
                flagListElementViewModel.DisplayIndex = displayIndex;
                displayIndex++;
            }
        }
    }
}
