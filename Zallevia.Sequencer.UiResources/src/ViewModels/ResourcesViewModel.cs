/*
 * Backs the resources panel. It builds the resource types offered by the current project, tracks
 * the selected type and the last selected resource, and turns user commands into aggregator
 * events. A SelectedProjectChangedEvent rebuilds the type list and reselects its first entry,
 * while a SelectedResourceChanged event only affects whether delete is allowed. Add, delete,
 * expand and collapse are published as events for other subscribers to act on, and showing info is
 * passed to IResourceInfoDialogService with the project and the selected type. Command
 * availability is refreshed by explicit RaiseCanExecuteChanged calls whenever a field that it
 * reads changes.
 */
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Language;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.Shared.Names;
using Zallevia.Sequencer.UiResourceInfoDialog.ServiceDefinitions;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Zallevia.Sequencer.Entities.Interface;
using System.Linq;

namespace Zallevia.Sequencer.UiResources.ViewModels
{
    public class ResourcesViewModel : BindableBase
    {
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Null until the first SelectedProjectChangedEvent arrives; while it is null the type list
        /// is empty and the add and delete commands stay disabled.
        /// </summary>
        private Project _selectedProject;
        private ResourceTypeComboBoxItem _selectedResourceType;
        private List<ResourceTypeComboBoxItem> _resourceTypes;
        private IResourceInfoDialogService _resourceInfoDialogService;
        private bool _infoBoxHidden;
        private string _infoHeaderText;
        /// <summary>
        /// Last resource reported by SelectedResourceChanged; read only when deciding whether the
        /// delete command is enabled.
        /// </summary>
        private IArgumentType _lastSelectedResource;

        public ObservableCollection<string> InfoDisplayStrings { get; set; }

        public ObservableCollection<BitmapImage> InfoDisplayImages { get; set; }

        public bool InfoBoxHidden
        {
            get { return _infoBoxHidden; }
            set { SetProperty(ref _infoBoxHidden, value); }
        }

        public string InfoHeaderText
        {
            get { return _infoHeaderText; }
            set { SetProperty(ref _infoHeaderText, value); }
        }

        public DelegateCommand AddResourceCommand { get; set; }
        public DelegateCommand DeleteResourceCommand { get; set; }
        public DelegateCommand ShowInfoCommand { get; set; }
        public DelegateCommand ExpandedCommand { get; set; }
        public DelegateCommand CollapsedCommand { get; set; }

        public List<ResourceTypeComboBoxItem> ResourceTypesList
        {
            get { return _resourceTypes; }
            private set { SetProperty(ref _resourceTypes, value); }
        }

        public ResourceTypeComboBoxItem SelectedResourceType
        {
            get { return _selectedResourceType; }
            // Every change refreshes the info dialog, the info and add command states and all
            // seven visibility flags, because each of them depends on this selection.
            set
            {
                SetProperty(ref _selectedResourceType, value);
                UpdateInfoBox(_selectedResourceType);
                ShowInfoCommand.RaiseCanExecuteChanged();
                AddResourceCommand.RaiseCanExecuteChanged();
                OnPropertyChanged(nameof(UiResourcesInputsVisible));
                OnPropertyChanged(nameof(UiResourcesOutputsVisible));
                OnPropertyChanged(nameof(UiResourcesFlagsVisible));
                OnPropertyChanged(nameof(UiResourcesIntegersVisible));
                OnPropertyChanged(nameof(UiResourcesRealsVisible));
                OnPropertyChanged(nameof(UiResourcesTimersVisible));
                OnPropertyChanged(nameof(UiResourcesCncsVisible));
            }
        }

        /// <summary>
        /// At most one of these seven flags is true, because each compares the selected IndexValue
        /// with a different ArgumentTypes value: for a Timer item only UiResourcesTimersVisible is
        /// true, and with no selection all seven are false.
        /// </summary>
        public bool UiResourcesInputsVisible => _selectedResourceType != null && _selectedResourceType.IndexValue == (int)ArgumentTypes.Input;
        public bool UiResourcesOutputsVisible => _selectedResourceType != null && _selectedResourceType.IndexValue == (int)ArgumentTypes.Output;
        public bool UiResourcesFlagsVisible => _selectedResourceType != null && _selectedResourceType.IndexValue == (int)ArgumentTypes.Flag;
        public bool UiResourcesIntegersVisible => _selectedResourceType != null && _selectedResourceType.IndexValue == (int)ArgumentTypes.Integer;
        public bool UiResourcesRealsVisible => _selectedResourceType != null && _selectedResourceType.IndexValue == (int)ArgumentTypes.Real;
        public bool UiResourcesTimersVisible => _selectedResourceType != null && _selectedResourceType.IndexValue == (int)ArgumentTypes.Timer;
        public bool UiResourcesCncsVisible => _selectedResourceType != null && _selectedResourceType.IndexValue == (int)ArgumentTypes.Cnc;


        public ResourcesViewModel(IEventAggregator eventAggregator, IResourceInfoDialogService resourceInfoDialogService)
        {
            _eventAggregator = eventAggregator;
            _resourceInfoDialogService = resourceInfoDialogService;

            // The commands must exist before SelectedResourceType is assigned below, because its
            // setter calls RaiseCanExecuteChanged on ShowInfoCommand and AddResourceCommand.
            AddResourceCommand = new DelegateCommand(AddResourceCommandExecute, AddResourceCommandCanExecute);
            DeleteResourceCommand = new DelegateCommand(DeleteResourceCommandExecute, DeleteResourceCommandCanExecute);
            ShowInfoCommand = new DelegateCommand(ShowInfoCommandExecute, ShowInfoCommandCanExecute);
            CollapsedCommand = new DelegateCommand(CollapsedCommandExecute);
            ExpandedCommand = new DelegateCommand(ExpandendCommandExecute);

            InfoDisplayImages = new ObservableCollection<BitmapImage>();
            InfoDisplayStrings = new ObservableCollection<string>();
            InfoBoxHidden = true;
            // No project is known yet, so this returns an empty list. FirstOrDefault then gives
            // null, and UpdateInfoBox returns without calling the dialog service.
            ResourceTypesList = GetResourceTypes();
            SelectedResourceType = ResourceTypesList.FirstOrDefault();
            // The handlers use the commands created above, so subscribing after creating them
            // means those commands are already set when an event arrives.
            _eventAggregator.GetEvent<SelectedResourceChanged>().Subscribe(SelectedResourceChangedEventHandler);
            _eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(SelectedProjectChangedEventHandler);
        }

        /// <summary>
        /// Maps each resource list of the current project to an item that holds the enum value as
        /// an int and a localized label. The order follows the dictionary's Values, types outside
        /// the seven cases are skipped, and two lists with the same Types would give two items.
        /// When no project is set, the result is an empty list.
        /// </summary>
        private List<ResourceTypeComboBoxItem> GetResourceTypes()
        {
            List<ResourceTypeComboBoxItem> items = new List<ResourceTypeComboBoxItem>();

            if (_selectedProject != null)
            {
                var resourcesTypes = _selectedProject.ResourceTable.RessourceLists.Values;

                foreach (var resourceType in resourcesTypes)
                {
                    switch (resourceType.Types)
                    {
                        case ArgumentTypes.Input:
                            items.Add(new ResourceTypeComboBoxItem((int)ArgumentTypes.Input,
                                    LanguageRes.Input));
                            break;
                        case ArgumentTypes.Output:
                            items.Add(new ResourceTypeComboBoxItem((int)ArgumentTypes.Output,
                                    LanguageRes.Output));
                            break;
                        case ArgumentTypes.Flag:
                            items.Add(new ResourceTypeComboBoxItem((int)ArgumentTypes.Flag,
                                    LanguageRes.Flag));
                            break;
                        case ArgumentTypes.Real:
                            items.Add(new ResourceTypeComboBoxItem((int)ArgumentTypes.Real,
                                    LanguageRes.Real));
                            break;
                        case ArgumentTypes.Integer:
                            items.Add(new ResourceTypeComboBoxItem((int)ArgumentTypes.Integer,
                                    LanguageRes.Integer));
                            break;
                        case ArgumentTypes.Timer:
                            items.Add(new ResourceTypeComboBoxItem((int)ArgumentTypes.Timer,
                                LanguageRes.Timer));
                            break;
                        case ArgumentTypes.Cnc:
                            items.Add(new ResourceTypeComboBoxItem((int)ArgumentTypes.Cnc,
                                LanguageRes.Cnc));
                            break;
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// A null resource disables delete. Only delete availability is recalculated here; the
        /// selected type stays unchanged.
        /// </summary>
        private void SelectedResourceChangedEventHandler(IArgumentType selectedResource)
        {
            _lastSelectedResource = selectedResource;
            DeleteResourceCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The project must be stored before the list is rebuilt, because GetResourceTypes reads
        /// it. Assigning SelectedResourceType then runs its setter, which refreshes the dialog and
        /// the visibility flags for the new first type. If the project lists no known types, the
        /// selection becomes null and the dialog is left alone.
        /// </summary>
        private void SelectedProjectChangedEventHandler(Project project)
        {
            _selectedProject = project;
            AddResourceCommand.RaiseCanExecuteChanged();
            DeleteResourceCommand.RaiseCanExecuteChanged();

            ResourceTypesList = GetResourceTypes();
            SelectedResourceType = ResourceTypesList.FirstOrDefault();

            ShowInfoCommand.RaiseCanExecuteChanged();
            UpdateInfoBox(SelectedResourceType);
        }

        /// <summary>
        /// A null item is ignored, which covers a project with no listed types. The int is cast
        /// back to ArgumentTypes, and this works because every item was built from an enum value.
        /// </summary>
        private void UpdateInfoBox(ResourceTypeComboBoxItem comboBoxItem)
        {
            if (comboBoxItem == null)
                return;

            _resourceInfoDialogService.UpdateInfoDialog(_selectedProject, (ArgumentTypes)comboBoxItem.IndexValue);
        }

        /// <summary>
        /// Publishes only the type; subscribers of AddResourceEvent decide what resource to create.
        /// </summary>
        private void AddResourceCommandExecute()
        {
            if (_selectedResourceType != null)
            {
                _eventAggregator.GetEvent<AddResourceEvent>().Publish((ArgumentTypes)_selectedResourceType.IndexValue);
            }
        }

        /// <summary>
        /// Needs both a project and a type; each of them raises a can-execute refresh when it
        /// changes.
        /// </summary>
        private bool AddResourceCommandCanExecute()
        {
            return _selectedProject != null && _selectedResourceType != null;
        }

        /// <summary>
        /// The payload is the type chosen in the combo box; _lastSelectedResource only decides
        /// whether this command is enabled.
        /// </summary>
        private void DeleteResourceCommandExecute()
        {
            if (_selectedResourceType != null)
            {
                _eventAggregator.GetEvent<DeleteResourceEvent>().Publish((ArgumentTypes)_selectedResourceType.IndexValue);
            }
        }

        /// <summary>
        /// Passes the current project and type to the dialog service; unlike the add command, no
        /// project check is made here.
        /// </summary>
        private void ShowInfoCommandExecute()
        {
            if (_selectedResourceType == null)
                return;
            _resourceInfoDialogService.ShowInfoDialog(_selectedProject, (ArgumentTypes)_selectedResourceType.IndexValue);
        }

        /// <summary>
        /// Requires a project, a type and a selected resource. An input is deletable only above
        /// index 22 and an output only above 12, so an input with Index 23 passes and one with
        /// Index 22 does not. Resources of any other type are deletable whenever the three values
        /// are set.
        /// </summary>
        private bool DeleteResourceCommandCanExecute()
        {
            if (_selectedProject != null && _selectedResourceType != null && _lastSelectedResource != null)
            {
                if (_lastSelectedResource.ArgumentTypes == ArgumentTypes.Input)
                {
                    return _lastSelectedResource.Index > 22;
                }
                if (_lastSelectedResource.ArgumentTypes == ArgumentTypes.Output)
                {
                    return _lastSelectedResource.Index > 12;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Expanding publishes true and collapsing publishes false on the same
        /// ResourcesChangeExpandedEvent, so listeners receive the panel state as one boolean.
        /// </summary>
        private void ExpandendCommandExecute()
        {
            _eventAggregator.GetEvent<ResourcesChangeExpandedEvent>().Publish(true);
        }

        private void CollapsedCommandExecute()
        {
            _eventAggregator.GetEvent<ResourcesChangeExpandedEvent>().Publish(false);
        }

        private bool ShowInfoCommandCanExecute()
        {
            return _selectedResourceType != null;
        }
    }

    /// <summary>
    /// Combo box entry that pairs an ArgumentTypes value, stored as an int, with its localized
    /// label.
    /// </summary>
    public class ResourceTypeComboBoxItem : BindableBase
    {
        private string _displayString;
        private int _indexValue;

        public int IndexValue
        {
            get { return _indexValue; }
            set { SetProperty(ref _indexValue, value); }
        }

        public string DisplayString
        {
            get { return _displayString; }
            set { SetProperty(ref _displayString, value); }
        }


        /// <summary>
        /// The fields are set directly, so constructing an item raises no PropertyChanged.
        /// </summary>
        public ResourceTypeComboBoxItem(int index, string displayString)
        {
            _indexValue = index;
            _displayString = displayString;
        }
    }
}
