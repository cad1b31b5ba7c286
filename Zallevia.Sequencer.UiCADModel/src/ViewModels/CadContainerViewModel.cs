/*
 * Drives the 3D CAD container. It mirrors the selected project's "Position" arguments as
 * PositionViewModel items in Positions, and exposes hardware limits, camera viewport, zoom and
 * resize-overlay state for binding. It also runs a teach mode in which three axis values are
 * pushed to the jog position service. Control arrives as event-aggregator events, which the
 * constructor subscribes, and as two commands. A project change rebuilds everything through
 * RecreateViewModel, which detaches from the previous resource type before attaching to the new
 * one, since that type's change events edit Positions directly. Teaching ends by publishing
 * CadTeachPositionFinished, returning to normal mode and adding the rounded point to the service.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Windows.Media.Media3D;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.UiCADModel.Views;
using Zallevia.Sequencer.UiPositionTable.Services;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace Zallevia.Sequencer.UiCADModel.ViewModels
{
    ///<summary>
    /// The view model of the container which holds the 3d CAD view and its controls
    ///</summary>
    public class CadContainerViewModel : BindableBase
    {
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Resource type that holds the project's "Position" arguments; its ResourceTypeChange
        /// handler is attached while this is non-null and is detached before the field is replaced.
        /// </summary>
        private ResourceType _resourceType;
        /// <summary>
        /// Filled through an out parameter in RecreateViewModel; while it is null, each hardware
        /// limit property reports 10.
        /// </summary>
        private CoordinateType _hwLimits;

        private Project _selectedProject;
        private readonly IJogPositionService _positionService;

        private double _currentCADAxisX;
        private double _currentCADAxisY;
        private double _currentCADAxisZ;

        private ViewModes _currentViewMode;

        /// <summary>
        /// The viewport type of the camera in the 3d view
        /// </summary>
        private CameraViewportType _cameraViewportType;
        /// <summary>
        /// Set only by the camera event handlers below, which assign Isometric, Front, Top or
        /// Right; Custom is never assigned in this class.
        /// </summary>
        public CameraViewportType CameraViewportType { get { return _cameraViewportType; }
            set { SetProperty(ref _cameraViewportType, value); } }

        public ViewModes CurrentViewMode { get { return _currentViewMode; }
            set
            {
                // The service is told only when the mode actually changes, so assigning TeachMode
                // while already in TeachMode calls nothing; a value outside the two cases leaves
                // the visibility as it was.
                if (SetProperty(ref _currentViewMode, value))
                {
                    switch (_currentViewMode)
                    {
                        case ViewModes.NormalMode:
                            _positionService.SetCurrent3dTeachPositionVisibility(false);
                            break;
                        case ViewModes.TeachMode:
                            _positionService.SetCurrent3dTeachPositionVisibility(true);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// zoom factor
        /// </summary>
        private double _cameraZoom;

        /// <summary>
        /// HW limits for X, Y and Z
        /// </summary>
        public double HardwareLimitX => _hwLimits == null ? 10 : _hwLimits.X;
        /// <summary>
        /// As with HardwareLimitX, a null _hwLimits yields 10, for example before any project has
        /// been selected.
        /// </summary>
        public double HardwareLimitY => _hwLimits == null ? 10 : _hwLimits.Y;
        public double HardwareLimitZ => _hwLimits == null ? 10 : _hwLimits.Z;


        /// <summary>
        /// Cad position X, Y and Z (for teach position in 3d view)
        /// </summary>
        public double CurrentCADAxisX
        {
            get { return _currentCADAxisX; }
            set
            {
                // A point is sent only on a real change, built from all three current axes rounded
                // to three decimals; for example X = 12.34567 is sent as 12.346, and setting X and
                // then Y sends two separate points.
                if (SetProperty(ref _currentCADAxisX, value))
                {
                    _positionService.SetCurrent3dTeachPosition(new Point3D(Math.Round(CurrentCADAxisX, 3), Math.Round(CurrentCADAxisY, 3), Math.Round(CurrentCADAxisZ, 3)));
                }
            }
        }

        /// <inheritdoc cref="CurrentCADAxisX"/>
        public double CurrentCADAxisY
        {
            get { return _currentCADAxisY; }
            set
            {
                // Same rule as CurrentCADAxisX: the point carries the unchanged X and Z values
                // together with the new Y.
                if (SetProperty(ref _currentCADAxisY, value))
                {
                    _positionService.SetCurrent3dTeachPosition(new Point3D(Math.Round(CurrentCADAxisX, 3), Math.Round(CurrentCADAxisY, 3), Math.Round(CurrentCADAxisZ, 3)));
                }
            }
        }

        /// <inheritdoc cref="CurrentCADAxisX"/>
        public double CurrentCADAxisZ
        {
            get { return _currentCADAxisZ; }
            set
            {
                if (SetProperty(ref _currentCADAxisZ, value))
                {
                    _positionService.SetCurrent3dTeachPosition(new Point3D(Math.Round(CurrentCADAxisX, 3), Math.Round(CurrentCADAxisY, 3), Math.Round(CurrentCADAxisZ, 3)));
                }
            }
        }

        /// <summary>
        /// Both commands are created in the constructor; TeachPositionCommand enters teach mode and
        /// TeachPositionFinishedCommand leaves it and stores the point.
        /// </summary>
        public DelegateCommand TeachPositionFinishedCommand { get; set; }
        public DelegateCommand TeachPositionCommand { get; set; }

        /// <summary>
        /// A list of positions from the selected program
        /// </summary>
        public ObservableCollection<IPosition> Positions { get; set; }

        /// <summary>
        /// Mirrors the jog position service's selection, which arrives through its
        /// SelectedIndexChanged event.
        /// </summary>
        private int _selectedPositionIndex;

        /// <summary>
        /// The index of the currently selected position
        /// </summary>
        public int SelectedPositionIndex { get { return _selectedPositionIndex; } set { SetProperty(ref _selectedPositionIndex, value); } }

        /// <summary>
        /// zoom factor of the 3d view
        /// </summary>
        public double CameraZoom { get { return _cameraZoom; } set { SetProperty(ref _cameraZoom, value); } }

        private bool _resizeOverlayVisible;

        /// <summary>
        /// is CAD resize-grip overlay visible
        /// </summary>
        public bool CadResizeOverlayVisible{ get{ return _resizeOverlayVisible; } set { SetProperty(ref _resizeOverlayVisible, value); } }

        /// <summary>
        /// Positions is created once here; RecreateViewModel only clears and refills it rather than
        /// replacing it.
        /// </summary>
        public CadContainerViewModel(IEventAggregator eventAggregator, IJogPositionService positionService)
        {
            _positionService = positionService;
            _eventAggregator = eventAggregator;
            Positions = new ObservableCollection<IPosition>();
            // Every later project selection runs RecreateViewModel through this subscription.
            _eventAggregator.GetEvent<SelectedProjectChangedEvent>().Subscribe(SelectedProjectChangedHandler);

            TeachPositionFinishedCommand = new DelegateCommand(TeachPositionFinishedCommandExecute);
            TeachPositionCommand = new DelegateCommand(TeachPositionCommandExecute);

            _positionService.SelectedIndexChanged += PositionServiceOnSelectedIndexChanged;

            // listen to change events in Cad Commands
            _eventAggregator.GetEvent<CadCameraDefaultCommandEvent>().Subscribe(CadCameraDefaultCommandHandler);
            _eventAggregator.GetEvent<CadCameraFrontCommandEvent>().Subscribe(CadCameraFrontCommandHandler);
            _eventAggregator.GetEvent<CadCameraTopCommandEvent>().Subscribe(CadCameraTopCommandHandler);
            _eventAggregator.GetEvent<CadCameraRightCommandEvent>().Subscribe(CadCameraRightCommandHandler);
            _eventAggregator.GetEvent<CadCameraZoomInCommandEvent>().Subscribe(CadCameraZoomInCommandHandler);
            _eventAggregator.GetEvent<CadCameraZoomOutCommandEvent>().Subscribe(CadCameraZoomOutCommandHandler);
            _eventAggregator.GetEvent<CadTeachPositionCommandEvent>().Subscribe(CadTeachPositionCommandHandler);
            _eventAggregator.GetEvent<CadRenderingAreaResizeBegin>().Subscribe(CadRenderingResizeBeginHandler);
            _eventAggregator.GetEvent<CadRenderingAreaResizeEnd>().Subscribe(CadRenderingResizeEndHandler);
        }

        /// <summary>
        /// adds the current CAD position (axis to axis) to positions list and Jog teach table 
        /// and switches back to normal mode
        /// </summary>
        private void TeachPositionFinishedCommandExecute()
        {
            // Listeners are told first, before the mode flips back and the point is stored.
            _eventAggregator.GetEvent<CadTeachPositionFinished>().Publish(true);

            CurrentViewMode = ViewModes.NormalMode;

            // Uses the same three-decimal rounding as the axis setters, so the stored point
            // matches the last previewed one.
            _positionService.AddNewPostion(new Point3D(Math.Round(CurrentCADAxisX, 3), Math.Round(CurrentCADAxisY, 3), Math.Round(CurrentCADAxisZ, 3)));
            // Hides the marker even when the mode was already NormalMode, in which case the setter
            // above made no call.
            _positionService.SetCurrent3dTeachPositionVisibility(false);
        }

        /// <summary>
        /// Replaces the ArgumentTypeList and positions to the list of positions of the newly selected project
        /// </summary>
        /// <param name="project">the newly selected project</param>
        private void SelectedProjectChangedHandler(Project project)
        {
            RecreateViewModel(project); 
        }

        private void RecreateViewModel(Project selectedProject)
        {
            // Detaching before dropping the reference stops the previous project's resource type
            // from adding to or removing from the refilled Positions list.
            if (_resourceType != null)
            {
                _selectedProject = null;

                _resourceType.ResourceTypeChange -= ResourceTypeOnResourceTypeChange;
                _resourceType = null;
            }

            // Cleared before the null check, so selecting no project leaves an empty list.
            Positions.Clear();

            _selectedProject = selectedProject;
            if (_selectedProject == null)
            {
                _resourceType = null;
                return;
            }


            // The lookup fills _resourceType through the out parameter, and the lines below expect
            // it to be set.
            _selectedProject.ResourceTable.GetArgumentList("Position", out _resourceType);

            var argries = _resourceType.ArgumentList;
            Console.WriteLine("arguments " + argries.Count());
            // Subscribed before the list is filled, so later additions, deletions and updates
            // reach ResourceTypeOnResourceTypeChange.
            _resourceType.ResourceTypeChange += ResourceTypeOnResourceTypeChange;

            // The typed foreach casts each argument to Position, and each one gets its own
            // PositionViewModel, which subscribes to that Position's ArgumentChange.
            foreach (Position p in argries)
            {
                var positionViewModel = new PositionViewModel(p);
                Positions.Add(positionViewModel);
            }

            // The limits are computed properties with no setter, so change notifications are
            // raised by hand to make bindings re-read them.
            _selectedProject.CoordinateTable.GetArguments(CoordinateTypes.HardwareLimits.ToString(), out _hwLimits);
            OnPropertyChanged(nameof(HardwareLimitX));
            OnPropertyChanged(nameof(HardwareLimitY));
            OnPropertyChanged(nameof(HardwareLimitZ));
        }

        private void ResourceTypeOnResourceTypeChange(object sender, Entities.Events.ResourceTypeChangeEventArgs resourceTypeChangeEventArgs)
        {
            // Each change type is handled by its own branch, and each branch casts the argument to
            // Position; change types other than Deleted, Added and Update are ignored.
            if (resourceTypeChangeEventArgs.ChangeType == Entities.Events.ListChangeType.Deleted)
            {
                RemovePositionFromArgumentType((Position)resourceTypeChangeEventArgs.ArgumentType);
            }
            if (resourceTypeChangeEventArgs.ChangeType == Entities.Events.ListChangeType.Added)
            {
                var p = (Position) resourceTypeChangeEventArgs.ArgumentType;
                var pvm = new PositionViewModel(p);
                Positions.Add(pvm);
            }
            if (resourceTypeChangeEventArgs.ChangeType == Entities.Events.ListChangeType.Update)
            {
                UpdatePositionFromArgumentType((Position)resourceTypeChangeEventArgs.ArgumentType);
            }
        }


        /// <summary>
        /// The index is taken as is; SetProperty raises a change only when it differs from the
        /// current one.
        /// </summary>
        private void PositionServiceOnSelectedIndexChanged(object sender, int i)
        {
            SelectedPositionIndex = i;
        }
        

        /// <summary>
        /// removes a specific argumentType object from lists of positions
        /// </summary>
        /// <param name="pos">the argumentType object which should be removed from lists</param>
        private void RemovePositionFromArgumentType(Position pos)
        {
            // Finds the wrapper whose Model equals pos by ==, removes it and returns at once, so
            // only the first match goes and the loop never continues over a changed collection.
            for (int i = 0; i < Positions.Count; i++)
            {
                var vm = (PositionViewModel)Positions[i];
                if (vm.Model == pos)
                {
                    Positions.Remove(vm);
                    return;
                }
            }
        }

        /// <summary>
        /// updates a specific argumentType object from lists of positions
        /// </summary>
        /// <param name="p">the argumentType object which should be updated</param>
        private void UpdatePositionFromArgumentType(Position p)
        {
            // Breaks after the first match, so only one wrapper refreshes even if several share
            // the same Position.
            foreach (PositionViewModel vm in Positions)
            {
                if (vm.Model == p)
                {
                    vm.Update();
                    break;
                }
            }
        }

        /// <summary>
        /// executed when pressing the Teach-Button: sets view to teach mode
        /// </summary>
        private void TeachPositionCommandExecute()
        {
            CurrentViewMode = ViewModes.TeachMode;
        }

        /// <summary>
        /// event handler CadCameraDefaultCommand
        /// </summary>
        private void CadCameraDefaultCommandHandler(bool b)
        {
            // The bool payload is ignored by all camera handlers; only the viewport type is set,
            // and SetProperty notifies only when it differs.
            CameraViewportType = CameraViewportType.Isometric;
        }

        /// <summary>
        /// event handler CadCameraFrontCommand
        /// </summary>
        private void CadCameraFrontCommandHandler(bool b)
        {
            CameraViewportType = CameraViewportType.Front;
        }

        /// <summary>
        /// event handler CadCameraTopCommand
        /// </summary>
        private void CadCameraTopCommandHandler(bool b)
        {
            CameraViewportType = CameraViewportType.Top;
        }

        /// <summary>
        /// event handler CadCameraRightCommand
        /// </summary>
        private void CadCameraRightCommandHandler(bool b)
        {
            CameraViewportType = CameraViewportType.Right;
        }

        /// <summary>
        /// event handler CadTeachPositionCommand
        /// </summary>
        private void CadTeachPositionCommandHandler(bool b)
        {
            // Same effect as TeachPositionCommand, for a teach request that arrives as an event.
            CurrentViewMode = ViewModes.TeachMode;
        }

        private void CadCameraZoomInCommandHandler(bool b)
        {
            // Zoom in lowers the value by 0.5, for example 3.0 becomes 2.5; no limit is applied
            // here.
            CameraZoom -= 0.5;
        }

        private void CadCameraZoomOutCommandHandler(bool b)
        {
            // Zoom out is the inverse step, for example 2.5 back to 3.0.
            CameraZoom += 0.5;
        }

        private void CadRenderingResizeBeginHandler(bool b)
        {
            // The overlay is shown between the resize-begin and resize-end events.
            CadResizeOverlayVisible = true;
        }

        private void CadRenderingResizeEndHandler(bool b)
        {
            CadResizeOverlayVisible = false;
        }

    }
}
