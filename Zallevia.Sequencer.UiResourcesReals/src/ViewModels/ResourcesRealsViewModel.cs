/*
 * Keeps a list of row view models in step with the Real argument list of the selected project.
 * When a project change is published, the list is rebuilt and the change handler moves from the
 * old resource type to the new one. After that, rows are added and removed only in reaction to the
 * resource type's change event. The add and delete commands, which the aggregated add and delete
 * resource events also trigger for the Real type, only ask the resource type to change its list.
 * Selecting a row publishes its model as the selected resource.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zallevia.Sequencer.Entities;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.Shared.Names;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.UiResourcesReals.ViewModels
{
    public class ResourcesRealsViewModel : BindableBase
    {
        private IEventAggregator _eventAggregator;
        private IProjectService _projectService;
        private Project _selectedProject;
        private ResourceTable _selectedProjectResourceTable;
        private ResourceType _resourceType;
        private RealListElementViewModel _selectedRealListElementViewModel;
        /// <summary>
        /// Collection order is the display order. After every add or delete, each row's
        /// DisplayIndex is its position plus one.
        /// </summary>
        public ObservableCollection<RealListElementViewModel> Reals { get; set; }

        public RealListElementViewModel SelectedReal
        {
            get
            {
                return _selectedRealListElementViewModel;
            }
            set
            {
                SetProperty(ref _selectedRealListElementViewModel, value);
                DeleteCommand.RaiseCanExecuteChanged();
                // Clearing the selection publishes nothing.
                if (value != null)
                {
                    _eventAggregator.GetEvent<SelectedResourceChanged>().Publish(value.Model as IArgumentType);
                }
            }
        }

        public DelegateCommand AddCommand
        {
            get; set;
        }

        public DelegateCommand DeleteCommand
        {
            get; set;
        }

        public ResourcesRealsViewModel(IEventAggregator eventAggregator, IProjectService projectService)
        {
            _eventAggregator = eventAggregator;
            Reals = new ObservableCollection<RealListElementViewModel>();
            _projectService = projectService;
            // Starts with no project, so the list is empty until a project-changed event arrives.
            RecreateViewModel(null);
            AddCommand = new DelegateCommand(AddCommandExcute);
            DeleteCommand = new DelegateCommand(DeleteCommandExecute);
            _eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(RecreateViewModel);
            _eventAggregator.GetEvent<AddResourceEvent>().Subscribe(AddResourceEventHandler);
            _eventAggregator.GetEvent<DeleteResourceEvent>().Subscribe(DeleteResourceEventHandler);
        }
        /// <summary>
        /// Only asks the resource type to add an argument. The row appears once the resource type
        /// raises an Added change.
        /// </summary>
        private void AddCommandExcute()
        {
            int id = 0;
            _resourceType.AddArgument(out id);
            System.Console.WriteLine("index: " + id);
        }

        private void DeleteCommandExecute()
        {
            if (_selectedRealListElementViewModel != null)
            {
                // The row is removed when the Deleted event arrives. Selection is cleared
                // afterwards, even when nothing was selected.
                _resourceType.DeleteArgument(_selectedRealListElementViewModel.Index);
                System.Console.WriteLine("index: " + _selectedRealListElementViewModel.Index);
            }
            SelectedReal = null;
        }

        /// <summary>
        /// Events for other argument types are ignored. A matching event runs the command directly,
        /// using the current selection for delete.
        /// </summary>
        private void AddResourceEventHandler(ArgumentTypes resourceType)
        {
            if (resourceType == ArgumentTypes.Real)
            {
                AddCommand.Execute();
            }
        }

        private void DeleteResourceEventHandler(ArgumentTypes resourceType)
        {
            if (resourceType == ArgumentTypes.Real)
            {
                DeleteCommand.Execute();
            }
        }
        private void RecreateViewModel(Project selectedProject)
        {
            // Detaches from the previous project's list before replacing it, so its later changes
            // no longer reach this list.
            if (_resourceType != null)
            {
                _resourceType.ResourceTypeChange -= ResourceTypeOnResourceTypeChange;
            }
            _selectedProjectResourceTable = null;
            _selectedProject = selectedProject;
            Reals.Clear();
            if (_selectedProject != null)
            {
                _selectedProjectResourceTable = _selectedProject.ResourceTable;
                
                // Fills _resourceType through out with the Real argument list of the new project.
                _selectedProjectResourceTable.GetArgumentList(nameof(ArgumentTypes.Real), out _resourceType);
                var args = _resourceType.ArgumentList;
                System.Console.WriteLine("arguments " + args.Count());
                // Subscribes only after the current arguments have been read, so rows are built
                // once from the list and then follow its change events.
                _resourceType.ResourceTypeChange += ResourceTypeOnResourceTypeChange;

                int argIndex = 1;
                foreach (IArgumentType arg in args)
                {
                    System.Console.WriteLine("added " + arg.Name);
                    // Each row is numbered Reals.Count + 1, so the initial rows get 1 to n in list
                    // order.
                    AddRealViewModel(arg as Entities.Logic.Type.Real);
                    argIndex++;
                }
            }
        }

        /// <summary>
        /// Added appends a row at the end; Deleted removes the row holding that model. Both then
        /// renumber. For example, deleting row 2 of 3 makes the old row 3 show 2. Other change
        /// types are ignored.
        /// </summary>
        private void ResourceTypeOnResourceTypeChange(object senderObject, ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Added)
            {
                AddRealViewModel(resourceTypeChangeEventArgs.ArgumentType as Entities.Logic.Type.Real);
                UpdateDisplayNumbering();
            }
            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Deleted)
            {
                RemoveRealViewModel(resourceTypeChangeEventArgs.ArgumentType as Entities.Logic.Type.Real);
                UpdateDisplayNumbering();
            }
        }

        private void AddRealViewModel(Entities.Logic.Type.Real realModel)
        {
            RealListElementViewModel r = new RealListElementViewModel(realModel, Reals.Count + 1);
            Reals.Add(r);
        }

        private void RemoveRealViewModel(Entities.Logic.Type.Real realModel)
        {
            // Matches by model reference and removes the first hit only. An unknown model leaves
            // the list unchanged.
            for (var i = 0; i < Reals.Count; i++)
            {
                var r = Reals[i];
                if (r.Model == realModel)
                {
                    Reals.Remove(r);
                    return;
                }
            }
        }

        private void UpdateDisplayNumbering()
        {
            int displayIndex = 1;
            foreach (var real in Reals)
            {
                real.DisplayIndex = displayIndex;
                displayIndex++;
            }
        }
    }
}
