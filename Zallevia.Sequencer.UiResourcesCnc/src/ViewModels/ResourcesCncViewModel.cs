/*
 * Keeps a list of CNC row view models in step with the "Cnc" resource type of the currently
 * selected project. A project change arriving through the event aggregator rebuilds the list and
 * moves the change subscription to the new resource type. The add and delete commands, also
 * triggered by Cnc resource events, only ask the resource type to change; rows are added or
 * removed when its ResourceTypeChange notification comes back. Selection changes are published so
 * that other parts can show the selected Cnc.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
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

namespace Zallevia.Sequencer.UiResourcesCnc.ViewModels
{
    public class ResourcesCncViewModel : BindableBase
    {
        #region Fields
        private readonly IEventAggregator _eventAggregator;
        private readonly IProjectService _projectService;
        private Project _selectedProject;
        private ResourceTable _selectedProjectResourceTable;
        private ResourceType _resourceType;
        private CncListElementViewModel _selectedCncListElementViewModel;
        #endregion

        #region Properties
        /// <summary>
        /// Rows keep the order in which they were added, and their DisplayIndex values are kept as
        /// positions 1..n in this collection.
        /// </summary>
        public ObservableCollection<CncListElementViewModel> Cncs { get; set; }

        public CncListElementViewModel SelectedCnc
        {
            get
            {
                return _selectedCncListElementViewModel;
            }
            set
            {
                SetProperty(ref _selectedCncListElementViewModel, value);
                DeleteCommand.RaiseCanExecuteChanged();
                // Publishes the selected Cnc model, or null when the selection is cleared, on
                // every assignment, even when the value is unchanged.
                _eventAggregator.GetEvent<SelectedResourceChanged>().Publish(value != null ? value.Model : null);
            }
        }
        public DelegateCommand AddCommand { get; set; }
        public DelegateCommand DeleteCommand { get; set; }
        #endregion


        public ResourcesCncViewModel(IEventAggregator eventAggregator, IProjectService projectService)
        {
            _eventAggregator = eventAggregator;
            Cncs = new ObservableCollection<CncListElementViewModel>();
            _projectService = projectService;
            // Called with null before the commands exist; with no project it only clears the list
            // and never touches the commands.
            RecreateViewModel(null);
            AddCommand = new DelegateCommand(AddCommandExcute);
            DeleteCommand = new DelegateCommand(DeleteCommandExecute);

            // Subscribed after the initial clear, so only later project selections rebuild the
            // list.
            _eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(RecreateViewModel);
            _eventAggregator.GetEvent<AddResourceEvent>().Subscribe(AddResourceEventHandler);
            _eventAggregator.GetEvent<DeleteResourceEvent>().Subscribe(DeleteResourceEventHandler);
        }

        private void AddCommandExcute()
        {
            int index = 0;
            // The new row is not added here; it comes back through the ResourceTypeChange Added
            // notification.
            _resourceType.AddArgument(out index);
            System.Console.WriteLine("index: " + index);
        }

        private void DeleteCommandExecute()
        {
            if (_selectedCncListElementViewModel != null)
            {
                // Deletes by model Index, not by DisplayIndex; the row itself is removed by the
                // Deleted notification.
                _resourceType.DeleteArgument(_selectedCncListElementViewModel.Index);
                System.Console.WriteLine("index: " + _selectedCncListElementViewModel.Index);
            }
            // Clearing the selection runs the SelectedCnc setter, which publishes a null selected
            // resource even when nothing was selected.
            SelectedCnc = null;
        }

        /// <summary>
        /// Shared resource events carry a type; only Cnc requests are acted on, through the same
        /// commands the view binds to.
        /// </summary>
        private void AddResourceEventHandler(ArgumentTypes resourceType)
        {                        
            if (resourceType == ArgumentTypes.Cnc)
            {
                AddCommand.Execute();                
            }
        }

        private void DeleteResourceEventHandler(ArgumentTypes resourceType)
        {                        
            if (resourceType == ArgumentTypes.Cnc)
            {
                DeleteCommand.Execute();
            }
        }

        private void RecreateViewModel(Project selectedProject)
        {
            // Detaching first keeps the previous project's resource type from adding or removing
            // rows in the rebuilt list.
            if (_resourceType != null)
                _resourceType.ResourceTypeChange -= ResourceTypeOnResourceTypeChange;
            _selectedProjectResourceTable = null;
            _selectedProject = selectedProject;
            Cncs.Clear();
            if (_selectedProject != null)
            {
                _selectedProjectResourceTable = _selectedProject.ResourceTable;
                // Fills _resourceType through the out parameter with the "Cnc" entry of the
                // resource table.
                _selectedProjectResourceTable.GetArgumentList("Cnc", out _resourceType);
                var arguments = _resourceType.ArgumentList;
                System.Console.WriteLine("arguments " + arguments.Count());
                _resourceType.ResourceTypeChange += ResourceTypeOnResourceTypeChange;                
                foreach (var argument in arguments)
                {                    
                    System.Console.WriteLine("added " + argument.Name);
                    // Every entry is cast to Cnc; an entry of another type would throw an
                    // InvalidCastException here.
                    AddCncViewModel((Cnc)argument);
                }                
            }
        }

        private void ResourceTypeOnResourceTypeChange(object senderObject, ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Added)
            {
                // A newly added CNC immediately opens the file dialog for its path, and the
                // numbering is refreshed afterwards.
                AddCncViewModel((Cnc)resourceTypeChangeEventArgs.ArgumentType).SelectPathCommand.Execute();
                UpdateDisplayNumbering();
            }
            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Deleted)
            {
                RemoveCncViewModel((Cnc)resourceTypeChangeEventArgs.ArgumentType);
                UpdateDisplayNumbering();
            }
        }

        private CncListElementViewModel AddCncViewModel(Cnc cncModel)
        {
            // New rows take the next position, so with three rows present the new one gets
            // DisplayIndex 4.
            var listElement = new CncListElementViewModel(cncModel, Cncs.Count + 1);
            Cncs.Add(listElement);
            
            return listElement;
        }

        private void RemoveCncViewModel(Cnc cncModel)
        {
            // Matches by reference and removes only the first match; returning right after Remove
            // stops enumeration of the collection it just changed.
            foreach (var cncListElementViewModel in Cncs)
            {
                if (cncListElementViewModel.Model == cncModel)
                {
                    Cncs.Remove(cncListElementViewModel);
                    return;
                }
            }
        }

        private void UpdateDisplayNumbering()
        {
            // Renumbers rows 1..n in collection order; deleting the second of three rows leaves
            // the other two as 1 and 2.
            var displayIndex = 1;
            foreach (var cncListElementViewModel in Cncs)
            {
                cncListElementViewModel.DisplayIndex = displayIndex;
                displayIndex++;
            }
        }
    }
}
