/*
 * Keeps a list of timer view models in step with the "Timer" argument list of whichever project is
 * currently selected. A project change published on the event aggregator rebuilds the list and
 * moves the change subscription to the new list's ResourceTypeChange event. Adding and deleting
 * only change the model, whether they come from the commands or from AddResourceEvent and
 * DeleteResourceEvent carrying ArgumentTypes.Timer. The view model list then follows through the
 * change event, which appends or removes an entry and renumbers display positions from 1.
 * Selecting a timer publishes its model as SelectedResourceChanged.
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

namespace Zallevia.Sequencer.UiResourcesTimers.ViewModels
{
    public class ResourcesTimersViewModel : BindableBase
    {
        private IEventAggregator _eventAggregator;
        private IProjectService _projectService;

        private Project _selectedProject;
        private ResourceTable _selectedProjectResourceTable;

        /// <summary>
        /// The current project's "Timer" argument list; the change handler stays subscribed to it
        /// until another project is selected.
        /// </summary>
        private ResourceType _resourceType;
        private TimerListElementViewModel _selectedTimerListElementViewModel;

        public ObservableCollection<TimerListElementViewModel> Timers { get; set; }

        public TimerListElementViewModel SelectedTimer
        {
            get { return _selectedTimerListElementViewModel; }
            set
            {
                // Lets the delete command's bound controls re-query their enabled state; clearing
                // the selection publishes nothing.
                SetProperty(ref _selectedTimerListElementViewModel, value);
                DeleteCommand.RaiseCanExecuteChanged();
                if (value != null)
                    _eventAggregator.GetEvent<SelectedResourceChanged>().Publish(value.Model);
            }

        }

        public DelegateCommand AddCommand { get; set; }
        public DelegateCommand DeleteCommand { get; set; }

        public ResourcesTimersViewModel(IEventAggregator eventAggregator, IProjectService projectService)
        {
            _eventAggregator = eventAggregator;
            Timers = new ObservableCollection<TimerListElementViewModel>();
            _projectService = projectService;

            // With null this only empties Timers; nothing is subscribed yet, so there is nothing
            // to detach.
            RecreateViewModel(null);

            AddCommand = new DelegateCommand(AddCommandExcute);
            DeleteCommand = new DelegateCommand(DeleteCommandExecute);

            _eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(RecreateViewModel);
            _eventAggregator.GetEvent<AddResourceEvent>().Subscribe(AddResourceEventHandler);
            _eventAggregator.GetEvent<DeleteResourceEvent>().Subscribe(DeleteResourceEventHandler);
        }

        /// <summary>
        /// Does not add a row itself; the new timer's row arrives through ResourceTypeChange with
        /// ListChangeType.Added.
        /// </summary>
        private void AddCommandExcute()
        {
            var newIndex = 0;
            _resourceType.AddArgument(out newIndex);
            Console.WriteLine("index: " + newIndex);
        }

        private void DeleteCommandExecute()
        {
            if (_selectedTimerListElementViewModel != null)
            {
                // Deletes by the model's own Index, not the display position; the row is removed
                // later by the Deleted change notification.
                _resourceType.DeleteArgument(_selectedTimerListElementViewModel.Index);
                Console.WriteLine("index: " + _selectedTimerListElementViewModel.Index);
            }
            SelectedTimer = null;
        }

        /// <summary>
        /// Routes external add requests through the same command the view binds, ignoring every
        /// argument type except Timer.
        /// </summary>
        private void AddResourceEventHandler(ArgumentTypes resourceType)
        {
            if (resourceType != ArgumentTypes.Timer)
                return;
            AddCommand.Execute();
        }

        private void DeleteResourceEventHandler(ArgumentTypes resourceType)
        {
            if (resourceType != ArgumentTypes.Timer)
                return;
            DeleteCommand.Execute();
        }

        private void RecreateViewModel(Project selectedProject)
        {
            // Detaches from the previous project's list so its later changes no longer edit this
            // collection.
            if(_resourceType != null)
                _resourceType.ResourceTypeChange -= ResourceTypeOnResourceTypeChange;
            _selectedProjectResourceTable = null;
            _selectedProject = selectedProject;
            Timers.Clear();
            if(_selectedProject != null)
            {
                _selectedProjectResourceTable = _selectedProject.ResourceTable;
                // Replaces _resourceType with the selected project's timer list before subscribing
                // to it.
                _selectedProjectResourceTable.GetArgumentList("Timer", out _resourceType);

                var resArray = _resourceType.ArgumentList;
                Console.WriteLine("arguments " + resArray.Count());

                _resourceType.ResourceTypeChange += ResourceTypeOnResourceTypeChange;

                foreach (var res in resArray)
                {
                    Console.WriteLine("added " + res.Name);
                    // Each argument is cast to Timer; an argument of another type would throw
                    // InvalidCastException.
                    AddTimerViewModel(((Timer)res));
                }
            }
        }

        private void ResourceTypeOnResourceTypeChange(object senderObject, ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            // Both branches renumber after the change, so display positions stay 1..n without
            // gaps, e.g. deleting the second of three rows leaves rows numbered 1 and 2.
            if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Added)
            {
                AddTimerViewModel((Timer)resourceTypeChangeEventArgs.ArgumentType);
                UpdateDisplayNumbering();
            }      
            if(resourceTypeChangeEventArgs.ChangeType == ListChangeType.Deleted)
            {
                RemoveTimerViewModel((Timer)resourceTypeChangeEventArgs.ArgumentType);
                UpdateDisplayNumbering();
            }
        }

        private void AddTimerViewModel(Timer timerModel)
        {
            // The display position is one past the current count; with two rows listed, the new
            // row gets 3.
            var timerViewModel = new TimerListElementViewModel(timerModel, Timers.Count + 1);
            Timers.Add(timerViewModel);
        }

        /// <summary>
        /// Removes only the first row whose Model matches; an unmatched timer leaves the list
        /// unchanged.
        /// </summary>
        private void RemoveTimerViewModel(Timer timerModel)
        {
            for (var i = 0; i < Timers.Count; i++ )
            {
                var timerViewModel = Timers[i];
                if (timerViewModel.Model != timerModel)
                    continue;
                Timers.Remove(timerViewModel);
                return;
            }
        }

        private void UpdateDisplayNumbering()
        {
            var counter = 1;
            foreach (var timer in Timers)
            {
                timer.DisplayIndex = counter;
                counter++;
            }
        }

    }
}
