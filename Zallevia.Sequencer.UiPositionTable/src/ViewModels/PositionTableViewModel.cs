/*
 * Backs the position table view and also serves as the jog position service. When a
 * SelectedProjectChangedEvent arrives, RecreateViewModel looks up the project's "Position"
 * resource type, wraps each argument in a row view model and subscribes to the type's change
 * event. After that, rows are added and removed only in response to Added and Deleted
 * notifications, including those caused by the Add and Delete commands here. The service methods
 * read and write the selected row's coordinates through its string properties. Selection changes
 * are reported through CanGetSetPositionChanged and SelectedIndexChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Media3D;
using Zallevia.Prism.Base;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.UiPositionTable.Services;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.UiPositionTable.ViewModels
{
    public class PositionTableViewModel : Microsoft.Practices.Prism.Mvvm.BindableBase, IJogPositionService
    {
        private IEventAggregator _eventAggregator;
        private IProjectService _projectService;
        private Zallevia.Sequencer.Entities.ProgramElements.Project _selectedProject;
        private ResourceTable _selectedProjectResourceTable;
        /// <summary>
        /// The project's "Position" resource type. It is null while no project is loaded, which
        /// disables both commands and makes AddNewPostion do nothing.
        /// </summary>
        private ResourceType _resourceType;
        private ObservableCollection<string> _possibleFlagDefaultValues;
        private PositionTableListElementViewModel _selectedPositionViewModel;
        private string _current3dPosition;
        private bool _current3dPositionVisible;

        public event EventHandler<bool> CanGetSetPositionChanged;
        public event EventHandler<int> SelectedIndexChanged;

        public PositionTableViewModel(IEventAggregator eventAggregator, IProjectService projectService)
        {
            _eventAggregator = eventAggregator;
            Positions = new ObservableCollection<PositionTableListElementViewModel>();
            _projectService = projectService;
            _possibleFlagDefaultValues = new ObservableCollection<string>();
            SetupPossibleFlagDefaultValues();

            AddCommand = new DelegateCommand(AddCommandExcute, AddCommandCanExecute);
            DeleteCommand = new DelegateCommand(DeleteCommandExecute, DeleteCommandCanExecute);

            // No ThreadOption is given, so Prism runs the handler on the publisher's thread.
            _eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(SelectedProjectChangedHandler);

            CadResizeBeginCommand = new DelegateCommand(CadResizeBeginCommandExecute);
            CadResizeEndCommand = new DelegateCommand(CadResizeEndCommandExecute);
        }

        public ObservableCollection<PositionTableListElementViewModel> Positions { get; set; }

        /// <summary>
        /// Notifications and both events fire only when the reference actually changes. The
        /// reported index is -1 when the selection is cleared or the row is not in Positions.
        /// </summary>
        public PositionTableListElementViewModel SelectedPosition
        {
            get { return _selectedPositionViewModel; }
            set
            {
                if (SetProperty(ref _selectedPositionViewModel, value))
                {
                    DeleteCommand.RaiseCanExecuteChanged();
                    CanGetSetPositionChanged?.Invoke(this, _selectedPositionViewModel != null);
                    SelectedIndexChanged?.Invoke(this, Positions.IndexOf(value));
                }
            }
        }

        public ObservableCollection<string> PossibleFlagDefaultValues => _possibleFlagDefaultValues;

        public DelegateCommand AddCommand { get; set; }

        public DelegateCommand DeleteCommand { get; set; }

        public DelegateCommand CadResizeBeginCommand { get; set; }

        public DelegateCommand CadResizeEndCommand { get; set; }

        /// <summary>
        /// True only when a project is loaded and a row is selected.
        /// </summary>
        public bool CanGetSetPosition => _selectedProject != null && SelectedPosition != null;

        public string Current3dPosition
        {
            get { return _current3dPosition; }
            set
            {
                SetProperty(ref _current3dPosition, value);
            }
        }

        public bool Current3dPositionVisible
        {
            get { return _current3dPositionVisible; }
            set
            {
                SetProperty(ref _current3dPositionVisible, value);
            }
        }

        /// <summary>
        /// Expects SelectedPosition to be set and reads the coordinates from the row's display
        /// strings, not from its model.
        /// </summary>
        public bool GetCurrentActivePostion(out Point3D position)
        {
            var numberstyle = System.Globalization.NumberStyles.Float;
            var culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            double x = 0.0;
            double y = 0.0;
            double z = 0.0;
            // Parsing runs Z first, and the first failure stops the chain. For example, a Y box
            // holding "-" mid-edit makes the method return false with the origin.
            if (double.TryParse(SelectedPosition.PositionZ, numberstyle, culture, out z)
                && double.TryParse(SelectedPosition.PositionY, numberstyle, culture, out y)
                && double.TryParse(SelectedPosition.PositionX, numberstyle, culture, out x))
            {
                position = new Point3D(x, y, z);
                return true;
            }

            position = new Point3D(0, 0, 0);
            return false;
        }

        public int GetCurrentActivePostionIndex()
        {
            return Positions.IndexOf(SelectedPosition);
        }

        /// <summary>
        /// Writes go through the row setters, so the values are validated before they reach the
        /// model. Current-culture text is normalised to a dot, so "12,5" becomes "12.5". Nothing
        /// happens when no row is selected.
        /// </summary>
        public void SetCurrentActivePostion(Point3D position)
        {
            if (_selectedPositionViewModel == null)
            {
                return;
            }

            _selectedPositionViewModel.PositionZ = position.Z.ToString().Replace(",",".");
            _selectedPositionViewModel.PositionY = position.Y.ToString().Replace(",", ".");
            _selectedPositionViewModel.PositionX = position.X.ToString().Replace(",", ".");
        }

        public void SetCurrent3dTeachPosition(Point3D position)
        {
            // Builds text such as "3 | 2 | 1" for Z=3, Y=2, X=1.
            Current3dPosition = $"{position.Z} | {position.Y} | {position.X}";
        }

        public void SetCurrent3dTeachPositionVisibility(bool visible)
        {
            Current3dPositionVisible = visible;
        }

        /// <summary>
        /// Only X, Y and Z of the new argument are set here; its other fields keep the values it
        /// was created with.
        /// </summary>
        public void AddNewPostion(Point3D position)
        {
            int positionIndex = 0;
            if (_resourceType == null)
            {
                return;
            }
            // AddArgument fills positionIndex with the lowest free 1-based index, so every lower
            // slot is taken: index 3 means three MoveNext calls to reach the new argument. Its row
            // has already been appended by the Added event.
            _resourceType.AddArgument(out positionIndex);
            var positionEnumerator = _resourceType.ArgumentList.GetEnumerator();
            for (int i = 0; i < positionIndex; ++i)
            {
                positionEnumerator.MoveNext();
            }
            Position currentPosition = (Position)positionEnumerator.Current;
            currentPosition.X = position.X;
            currentPosition.Y = position.Y;
            currentPosition.Z = position.Z;
            // The model was written directly, bypassing the row setters, so the display strings of
            // its row must be refreshed here.
            Positions.First(p => p.Model == currentPosition).Update();
        }

        /// <summary>
        /// The new row appears through the Added event, not here. Without a resource type nothing
        /// is added and the logged index stays 0.
        /// </summary>
        private void AddCommandExcute()
        {
            int positionIndex = 0;
            _resourceType?.AddArgument(out positionIndex);
            Console.WriteLine("index: " + positionIndex);
        }

        private void DeleteCommandExecute()
        {
            if (_selectedPositionViewModel != null)
            {
                Console.WriteLine("index: " + _selectedPositionViewModel.Index);
                // The row is removed by the Deleted event. The selection is cleared afterwards, so
                // listeners receive false and -1.
                _resourceType?.DeleteArgument(_selectedPositionViewModel.Index);
            }
            SelectedPosition = null;
        }

        private void CadResizeBeginCommandExecute()
        {
            // Announces the start of a resize of the 3D rendering area through the event
            // aggregator; the payload is always true.
            _eventAggregator.GetEvent<Shared.Events.CadRenderingAreaResizeBegin>().Publish(true);
        }

        private void CadResizeEndCommandExecute()
        {
            _eventAggregator.GetEvent<Shared.Events.CadRenderingAreaResizeEnd>().Publish(true);
        }

        /// <summary>
        /// WPF rechecks this only when RaiseCanExecuteChanged is called, which happens after each
        /// project change.
        /// </summary>
        private bool AddCommandCanExecute()
        {
            return _resourceType != null;
        }

        /// <summary>
        /// Also rechecked on every selection change, through the SelectedPosition setter.
        /// </summary>
        private bool DeleteCommandCanExecute()
        {
            return _resourceType != null && _selectedPositionViewModel != null;
        }

        /// <summary>
        /// Two fixed choices are listed in the order false, true. Clearing first keeps a repeated
        /// call from duplicating them.
        /// </summary>
        private void SetupPossibleFlagDefaultValues()
        {
            _possibleFlagDefaultValues.Clear();
            _possibleFlagDefaultValues.Add("false");
            _possibleFlagDefaultValues.Add("true");
        }

        private void SelectedProjectChangedHandler(Zallevia.Sequencer.Entities.ProgramElements.Project project)
        {
            RecreateViewModel(project);
        }

        /// <summary>
        /// Runs on every project change, including a change to no project.
        /// </summary>
        private void RecreateViewModel(Zallevia.Sequencer.Entities.ProgramElements.Project selectedProject)
        {
            // The old handler is removed first. Otherwise change events from the previous
            // project's resource type would keep adding and removing rows in the new list.
            if (_resourceType != null)
            {
                _resourceType.ResourceTypeChange -= ResourceTypeOnResourceTypeChange;
                _resourceType = null;
                _selectedProjectResourceTable = null;
                _selectedProject = null;
            }

            Positions.Clear();
            _selectedProject = selectedProject;

            // With no project, no rows are loaded and both commands are refreshed to disabled.
            if (_selectedProject == null)
            {
                _resourceType = null;
                AddCommand.RaiseCanExecuteChanged();
                DeleteCommand.RaiseCanExecuteChanged();
                return;
            }

            _selectedProjectResourceTable = _selectedProject.ResourceTable;

            // Looks up the resource type registered under the name "Position"; its arguments are
            // cast to Position below.
            _selectedProjectResourceTable.GetArgumentList("Position", out _resourceType);
            var arguments = _resourceType.ArgumentList;
            Console.WriteLine("arguments " + arguments.Count());
            // The loop below builds the initial rows in the order of the argument list.
            _resourceType.ResourceTypeChange += ResourceTypeOnResourceTypeChange;
            int count = 1;
            foreach (var posModel in arguments)
            {
                Console.WriteLine("added " + posModel.Name);
                AddPositionViewModel((Position) posModel);
                ++count;
            }

            AddCommand.RaiseCanExecuteChanged();
            DeleteCommand.RaiseCanExecuteChanged();
            // Tells listeners the new availability; with no selected row this reports false.
            CanGetSetPositionChanged?.Invoke(this, CanGetSetPosition);
        }

        /// <summary>
        /// Only Added and Deleted changes affect the list; all other change types are ignored.
        /// </summary>
        private void ResourceTypeOnResourceTypeChange(object senderObject, Entities.Events.ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            if (resourceTypeChangeEventArgs.ChangeType == Entities.Events.ListChangeType.Added)
            {
                // New rows are appended at the end of Positions.
                AddPositionViewModel((Position) resourceTypeChangeEventArgs.ArgumentType);
            }

            if (resourceTypeChangeEventArgs.ChangeType == Entities.Events.ListChangeType.Deleted)
            {
                RemovePositionViewModel((Position)resourceTypeChangeEventArgs.ArgumentType);
            }
        }

        private void AddPositionViewModel(Position positionModel)
        {
            PositionTableListElementViewModel vm = new PositionTableListElementViewModel(positionModel);

            Positions.Add(vm);
        }

        /// <summary>
        /// Matches rows by model reference. Returning right after Remove stops the foreach from
        /// continuing over a modified collection, which would throw.
        /// </summary>
        private void RemovePositionViewModel(Position positionModel)
        {
            foreach (var positionEditModel in Positions)
            {
                if (positionEditModel.Model == positionModel)
                {
                    Positions.Remove(positionEditModel);
                    return;
                }
            }
        }
    }
}
