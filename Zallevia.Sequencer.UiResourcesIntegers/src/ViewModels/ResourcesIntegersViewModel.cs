/*
 * Keeps an observable list of row view models in step with the Integer resources of the currently
 * selected project. A project change rebuilds the list and moves the change subscription to that
 * project's Integer resource type. Adds and deletes, whether they come from the commands or from
 * the add and delete resource events, go to that resource type, and the rows follow only through
 * its ResourceTypeChange event. Selection changes are published so other listeners see the
 * selected Integer model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.Shared.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.UiResourcesIntegers.ViewModels
{
	public class ResourcesIntegersViewModel : BindableBase
	{
		private IEventAggregator _eventAggregator;
		private IProjectService _projectService;
		private Project _selectedProject;
		private ResourceTable _selectedProjectResourceTable;
		private ResourceType _resourceType;
		public ObservableCollection<IntegerListElementViewModel> Integers { get; set; } 

		private IntegerListElementViewModel _selectedIntegerListElementViewModel;

		public IntegerListElementViewModel SelectedInteger
		{
			get { return this._selectedIntegerListElementViewModel; }
			set
			{
				this.SetProperty(ref this._selectedIntegerListElementViewModel, value);
				
				this.DeleteCommand.RaiseCanExecuteChanged();
				// Publishes the model rather than the row view model, and null when the selection
				// is cleared.
				_eventAggregator.GetEvent<SelectedResourceChanged>().Publish(value != null ? value.Model : null);
			}
		}

		public DelegateCommand AddCommand { get; set; }
		public DelegateCommand DeleteCommand { get; set; }

		public ResourcesIntegersViewModel(IEventAggregator eventAggregator, IProjectService projectService)
		{
			this._eventAggregator = eventAggregator;
			Integers = new ObservableCollection<IntegerListElementViewModel>();
			this._projectService = projectService;

			// The list stays empty until a project is selected.
			this.RecreateViewModel(null);
			AddCommand = new DelegateCommand(this.AddCommandExcute);
			DeleteCommand = new DelegateCommand(this.DeleteCommandExecute);
			this._eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(this.RecreateViewModel);
			this._eventAggregator.GetEvent<AddResourceEvent>().Subscribe(this.AddResourceEventHandler);
			this._eventAggregator.GetEvent<DeleteResourceEvent>().Subscribe(this.DeleteResourceEventHandler);
		}

		private void AddCommandExcute()
		{
			int newIndex = 0;
			// The new row appears through the resource type's Added notification, not here.
			_resourceType.AddArgument(out newIndex);
			Console.WriteLine("index: " + newIndex);
		}

		private void DeleteCommandExecute()
		{
			if (_selectedIntegerListElementViewModel != null)
			{
				this._resourceType.DeleteArgument(_selectedIntegerListElementViewModel.Index);
				Console.WriteLine("index: " + _selectedIntegerListElementViewModel.Index);
			}
			// Clearing the selection re-evaluates DeleteCommand and publishes null to listeners.
			this.SelectedInteger = null;
		}

		private void AddResourceEventHandler(ArgumentTypes resourceType)
		{
			// Events carrying any other argument type are ignored.
			if (resourceType == ArgumentTypes.Integer)
			{
				this.AddCommand.Execute();
			}
		}

		private void DeleteResourceEventHandler(ArgumentTypes resourceType)
		{
			if (resourceType == ArgumentTypes.Integer)
			{
				this.DeleteCommand.Execute();
			}
		}



		private void RecreateViewModel(Project selectedProject)
		{
			// Detaches from the previous project's resource type so its later changes no longer
			// alter this list.
			if (_resourceType != null)
			{
				_resourceType.ResourceTypeChange -= ResourceTypeOnResourceTypeChange;
			}

			_selectedProjectResourceTable = null;
			_selectedProject = selectedProject;

			//Clear old Resources
			Integers.Clear();

			if (_selectedProject != null)
			{
				_selectedProjectResourceTable = _selectedProject.ResourceTable;
				// The resource type is looked up by the string key Integer and replaces the field
				// that both commands use.
				this._selectedProjectResourceTable.GetArgumentList("Integer", out _resourceType);

				var resources = _resourceType.ArgumentList;
				Console.WriteLine("arguments " + resources.Count());

				_resourceType.ResourceTypeChange += ResourceTypeOnResourceTypeChange;

				int i = 1;
				//Add Resources from Datamodel
				foreach (Integer resource in resources)
				{
					System.Console.WriteLine("added " + resource.Name);
					this.AddIntegerViewModel(resource);
					i++;
				}
			}
		}

		private void ResourceTypeOnResourceTypeChange(object senderObject, ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
		{
			//Integer added
			
			if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Added)
			{
				// After each add or delete the rows are renumbered, so DisplayIndex stays 1 to n
				// in list order.
				AddIntegerViewModel((Integer)resourceTypeChangeEventArgs.ArgumentType);
				UpdateDisplayNumbering();
			}

			//Integer removed
			if (resourceTypeChangeEventArgs.ChangeType == ListChangeType.Deleted)
			{
				RemoveIntegerViewModel((Integer)resourceTypeChangeEventArgs.ArgumentType);
				UpdateDisplayNumbering();
			}
		}

		private void AddIntegerViewModel(Integer integerModel)
		{
			// The display index is one past the current count; for example, with three rows the
			// new one gets 4.
			IntegerListElementViewModel newViewModel = new IntegerListElementViewModel(integerModel, Integers.Count + 1);
			Integers.Add(newViewModel);
		}

		private void RemoveIntegerViewModel(Integer integerModel)
		{
			foreach (IntegerListElementViewModel integerListElementViewModel in Integers)
			{
				// Compares object references, so only the very same model instance matches and an
				// overloaded equality operator is not used.
				if ((object)integerListElementViewModel.Model == (object)integerModel)
				{
					Integers.Remove(integerListElementViewModel);
					// Leaving the loop right after Remove stops the foreach from continuing over a
					// modified ObservableCollection, which would throw.
					break;
				}
			}
		}

		private void UpdateDisplayNumbering()
		{
			// For example, deleting the second of three rows leaves indices 1 and 3, which become
			// 1 and 2.
			int index = 1;
			foreach (IntegerListElementViewModel resourcesListElementViewModel in Integers)
			{
				resourcesListElementViewModel.DisplayIndex = index;
				index++;
			}
		}
	}
}
