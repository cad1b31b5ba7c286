using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Zallevia.Sequencer.UiCADModel.Views.Util3d;
using OGLEngine;
using OGLEngine.Entities;
using OGLEngine.Math;
using OGLEngine.Mesh;
using OGLEngine.Native;
using OGLEngine.Windows;
using OpenTK.Graphics.OpenGL;

namespace Zallevia.Sequencer.UiCADModel.Views
{
	/// <summary>
	/// Hosts the GLControl and OGLEngine scene. Teaching runs ViewMode -&gt; TeachXYMode
	/// (StartTeachPosition) -&gt; TeachZMode (first left-drag move) -&gt; ViewMode (left release or
	/// AbortTeachPosition). Init must run before any other member is used.
	/// </summary>
	public class OglRendering
	{
		public event EventHandler CurrentTeachPointPositionChanged;
		public event EventHandler TeachedPosition; 
		public event EventHandler RenderingBegin;
		public event EventHandler NewScene;
		public event EventHandler CameraViewportChangedEvent;

        public const float AxisXOversize = 0.5f;
        public const float AxisXOversizeOffset = 0.1f;
        public const float AxisXOffsetY = 0.1f;
        /// <summary>
        /// AxisZOversize is also used as the alpha of the plane and selection colours and as the
        /// orbit rate in degrees per pixel. Changing it changes all three.
        /// </summary>
        public const float AxisZOversize = 0.2f; 
        public const float AxisZYOffsetX = 0; 
        public const float AxisXAdditionalOffset = 0.1f;
        public const float AxisYAdditionalOffset = 0.1f;

		private float _lastMouseX, _lastMouseY;

        private bool _shiftPressed;
		private bool _controlPressed;
		private bool _teachStarted;

		// Rendering time counter in seconds
		private double _totalTime;

		public double CurrentTeachPointPositionX {get { return _machineWorkSpace.CurrentTeachPositionXWorkspaceConverted; }}
		public double CurrentTeachPointPositionY {get { return _machineWorkSpace.CurrentTeachPositionYWorkspaceConverted; }}
		public double CurrentTeachPointPositionZ {get { return _machineWorkSpace.CurrentTeachPositionZWorkspaceConverted; }}

		public float CameraSphereScale
		{
			get { return _cameraController.CameraSphereScale; }
			set
			{
				_cameraController.CameraSphereScale = value;
				_cameraController.ApplyCameraSphereTransforms();
			}
		}

		public OpenTK.GLControl GlControl
		{
			get { return _glControl; }
		}

		/// <summary>
		/// This is the Windows Forms timer, so Update runs on the UI thread and may touch the
		/// GLControl directly.
		/// </summary>
		private readonly Timer _timer = new Timer();
		private readonly Stopwatch _stopwatch = new Stopwatch();

		// colors for entities
		private Vector4D _xzPlaneColor;
		private Vector4D _yzPlaneColor;
		private Vector4D _xyPlaneColor;

		private Vector4D _selectionSphereColor;
		private Vector4D _positionModelNormalColor;
		private Vector4D _positionModelSelectionColor;
		private Vector4D _positionModelTeachColor;

		// current mode - not saved anywhere
		private Mode _currentMode = Mode.ViewMode;

		private OpenTK.GLControl _glControl;

		// OpenGL engine has no own window or canvas - it has to be
		// rendered onto some kind of GLControl like a formsControl or
		// a wpfControl (with a formsHost)
		private Engine _engine;


		// Positions pool for the positions shown in the world
		private PositionModelPool _positionModelPool;
		// The active position models containers contain references to the positions for the 3d models
		private List<PositionModelContainer> _activePositionModels;
		
		
		// The position selection pointSphere "sphere" that is drawn around position models when selected
		private SolidModel _positionSelectionPointSphere;

		// The position selection sphere that is drawn around position models when selected
		private SolidModel _positionSelectionSphere;

		// Workspace top plane for the movement to the workspace surface
		private SolidModel _quadWorkspaceTopXYPlane;
		// Workspace bottom plane for the movement below the workspace surface
		private SolidModel _quadWorkspaceBottomXYPlane;

		// The teach pointSphere YZ plane
		private SolidModel _quadTeachYZPlane;
		// The teach pointSphere XY plane
		private SolidModel _quadTeachXZPlane;

		// The teach pointSphere x axis cylinder
		private SolidModel _cylinderXAxis;
		// The teach pointSphere z axis cylinder
		private SolidModel _cylinderZAxis;
		// The teach pointSphere y axis cylinder
		private SolidModel _cylinderYAxis;

		// The teach point pointSphere
		private SolidModel _teachPointSphere;
		// The teach point pointSphere selection sphere
		private SolidModel _teachSelectionSphere;
        // Teach area cube
		private SolidModel _cubeWorkspace;

		private Entity _cad;

		private CadModelContainer _modelContainer;
		private CameraController _cameraController;
		private MachineWorkSpace _machineWorkSpace;

		public OglRendering()
		{
			_positionModelPool = new PositionModelPool();
			_machineWorkSpace = new MachineWorkSpace();
			_modelContainer = new CadModelContainer();
			_cameraController = new CameraController();
			_activePositionModels = new List<PositionModelContainer>();

			_currentMode = Mode.ViewMode;

			_cameraController.ViewPortChangedEvent += CameraControllerOnViewPortChangedEvent;

			//Init color for given entities
			_xzPlaneColor = new Vector4D(0f, 0.7f, 1f, AxisZOversize);
			// Alpha 0.2 (AxisZOversize) makes these planes and selection spheres 80 % transparent.
			_xyPlaneColor = new Vector4D(0f, 0.7f, 1f, AxisZOversize);
			_yzPlaneColor = new Vector4D(0f, 0.7f, 1f, AxisZOversize);

			_selectionSphereColor = new Vector4D(0f, 0.7f, 1f, AxisZOversize);
			_positionModelNormalColor = new Vector4D(0.2f, 0.2f, 0.2f, 1f);
			_positionModelSelectionColor = new Vector4D(0f, 0.5686275f, 0.8627451f, 1f);
			_positionModelTeachColor = new Vector4D(0.8156863f, 0f, 0.09803922f, 1f);

			// Axis dimensions in centimeters
			AxisXSize = 270; //cm
			AxisYSize = 270; //cm
			AxisZSize = 70;  //cm
		}

		/// <summary>
		/// Sizes are in centimetres and must be non-zero, since they are used as divisors. Call
		/// UpdateWorkspace after changing them.
		/// </summary>
		public double AxisXSize { get; set; }

		public double AxisYSize { get; set; }

		public double AxisZSize { get; set; }
		
		public void Init(WindowsFormsHost host)
		{
            _glControl = new OpenTK.GLControl();
			// Made current before the engine is created and meshes are uploaded, since OpenGL
			// calls act on the current context.
			_glControl.MakeCurrent();
			
			_glControl.Dock = DockStyle.Fill;
			_glControl.Paint += Render;
			_glControl.Resize += OnRenderSizeChanged;
			
			host.Child = _glControl;

            // Init teh OpenGL engine
			_engine = new Engine(new GLProvider(), new TaskProcessor(), Console.Out);

			// Background color white for engine (UI Color)
			_engine.BackColor.Assign(new Vector3D(1f, 1f, 1f));

			// This flag tells the renderer if the scizzor test is performed on the clear operations, which is faster
			// Since we clear everything, we can disable the flag to improve performance 
			_engine.UseScissorTestOnClear = false;

			// Init the pool for the position models
            _positionModelPool.Init(_engine, 50, _positionModelNormalColor);

			// Init the cylinder objects for the teach point positions
			MeshData circleModel = new Cylinder(8, false);
			// The radius is shrunk to 0.001 with length 1, so a later scale on the long axis sets
			// the drawn length directly.
			circleModel.TransformPositions(new Matrix4D().Scale(0.001f, 1f, 0.001f).RotateX(180));
			_cylinderYAxis = new SolidModel(_engine, "_cylinderYAxis");
			_cylinderYAxis.SetData(circleModel);
			_cylinderYAxis.FrontColor.Assign(_positionModelSelectionColor);
			_cylinderYAxis.BackColor.Assign(_positionModelSelectionColor);

			MeshData circleModelX = new Cylinder(8, false);
			circleModelX.TransformPositions(new Matrix4D().Scale(1f, 0.001f, 0.001f).RotateZ(-90));
			_cylinderXAxis = new SolidModel(_engine, "_cylinderXAxis");
			_cylinderXAxis.SetData(circleModelX);
			_cylinderXAxis.FrontColor.Assign(_positionModelSelectionColor);
			_cylinderXAxis.BackColor.Assign(_positionModelSelectionColor);

			MeshData circleModelZ = new Cylinder(8, false);
			circleModelZ.TransformPositions(new Matrix4D().Scale(0.001f, 0.001f, 1f).RotateX(-90));
			_cylinderZAxis = new SolidModel(_engine, "_cylinderZAxis");
			_cylinderZAxis.SetData(circleModelZ);
			_cylinderZAxis.FrontColor.Assign(_positionModelSelectionColor);
			_cylinderZAxis.BackColor.Assign(_positionModelSelectionColor);

			// Init Floorplane for the workspace
			MeshData cubeModel = new Cube();
			_cubeWorkspace = new SolidModel(_engine, "_cubeWorkspace");
			_cubeWorkspace.SetData(cubeModel);
			_cubeWorkspace.FrontColor.Assign(_xzPlaneColor);
			_cubeWorkspace.BackColor.Assign(_xzPlaneColor);
            
			MeshData quadModel = new Quad(true);
			quadModel.TransformPositions(new Matrix4D().RotateX(90));
			_quadWorkspaceTopXYPlane = new SolidModel(_engine, "_quadWorkspaceTopXYPlane");
			_quadWorkspaceTopXYPlane.SetData(quadModel);
			_quadWorkspaceTopXYPlane.FrontColor.Assign(_xzPlaneColor);
			_quadWorkspaceTopXYPlane.BackColor.Assign(_xzPlaneColor);
			// Parking at Y = 1000 keeps a helper out of sight. The normalized workspace spans at
			// most 1 unit per axis, e.g. 270/270 = 1.
			_quadWorkspaceTopXYPlane.Transform.Translate(0, 1000, 0);

			_quadWorkspaceBottomXYPlane = new SolidModel(_engine, "_quadWorkspaceBottomXYPlane");
			_quadWorkspaceBottomXYPlane.SetData(quadModel);
			_quadWorkspaceBottomXYPlane.FrontColor.Assign(_xzPlaneColor);
			_quadWorkspaceBottomXYPlane.BackColor.Assign(_xzPlaneColor);
			_quadWorkspaceBottomXYPlane.Transform.Translate(0, 1000, 0);

			// Init quad for the teach plane
			MeshData quadTeachModelYz = new Quad(true);
			quadTeachModelYz.TransformPositions(new Matrix4D().RotateZ(270).RotateX(180));
			_quadTeachYZPlane = new SolidModel(_engine, "_quadTeachYZPlane");
			_quadTeachYZPlane.SetData(quadTeachModelYz);
			_quadTeachYZPlane.FrontColor.Assign(_yzPlaneColor);
			_quadTeachYZPlane.BackColor.Assign(_yzPlaneColor);
			_quadTeachYZPlane.Transform.Translate(0, 1000, 0);

			MeshData quadTeachModelXz = new Quad(true);
			quadTeachModelXz.TransformPositions(new Matrix4D().RotateX(180));
			_quadTeachXZPlane = new SolidModel(_engine, "_quadTeachXZPlane");
			_quadTeachXZPlane.SetData(quadTeachModelXz);
			_quadTeachXZPlane.FrontColor.Assign(_xyPlaneColor);
			_quadTeachXZPlane.BackColor.Assign(_xyPlaneColor);
			_quadTeachXZPlane.Transform.Translate(0, 1000, 0);

			// Init pointSphere for the teach point pointSphere
			MeshData pointSphereModel = new CubicSphere(6, false);
			// The point is 0.0031 and the selection sphere 0.015, about 4.8 times larger. Both
			// meshes are reused for the position marker below.
			pointSphereModel.TransformPositions(new Matrix4D().Scale(0.0031f));
			_teachPointSphere = new SolidModel(_engine, "_teachPointSphere");
			_teachPointSphere.SetData(pointSphereModel);
			_teachPointSphere.FrontColor.Assign(_positionModelTeachColor);
			_teachPointSphere.Transform.Translate(0, 1000, 0);

			// Init sphere for the selection around the teach point pointSphere
			MeshData selectionSphereModel = new CubicSphere(6, false);
			selectionSphereModel.TransformPositions(new Matrix4D().Scale(0.015f));
			_teachSelectionSphere = new SolidModel(_engine, "_teachSelectionSphere");
			_teachSelectionSphere.SetData(selectionSphereModel);
			_teachSelectionSphere.FrontColor.Assign(_selectionSphereColor);
			_teachSelectionSphere.BackColor.Assign(_selectionSphereColor);
			// As a child, the selection sphere follows the teach sphere. Its own transform is left
			// to the pulse in Update.
			_teachPointSphere.AddChild(_teachSelectionSphere);
			_engine.Root.AddChild(_teachPointSphere);

			// Init the position selection point sphere
			_positionSelectionPointSphere = new SolidModel(_engine, "_positionSelectionPointSphere");
			_positionSelectionPointSphere.SetData(pointSphereModel);
			_positionSelectionPointSphere.FrontColor.Assign(_positionModelSelectionColor);

			_positionSelectionSphere = new SolidModel(_engine, "_positionSelectionSphere");
			_positionSelectionSphere.SetData(selectionSphereModel);
			_positionSelectionSphere.FrontColor.Assign(_selectionSphereColor);
			_positionSelectionSphere.BackColor.Assign(_selectionSphereColor);
			_positionSelectionPointSphere.AddChild(_positionSelectionSphere);

            // Init the camera controller
			_cameraController.Init(_engine);

			// Init the CAD model
			var maxDimension = Math.Max(AxisXSize, AxisYSize);

			// First load the model for the workspace BB (which is fixed)
			_modelContainer.LoadModel(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "150209_plattform.obj"), _engine, () =>
			{
				// Sizes are divided by the larger of X and Y, so that axis becomes 1. With
				// 270/270/70 cm the zero corner is (-0.5, 0.5, 0) and the size is (1, 1, 0.259).
				// maxDimension is passed along as well.
				_machineWorkSpace.Init(
						new OpenTK.Vector3d(-(AxisXSize/maxDimension)/2, (AxisYSize/maxDimension)/2, 0), 
						new OpenTK.Vector3d(AxisXSize/maxDimension, AxisYSize/maxDimension, AxisZSize/maxDimension),
						maxDimension
					);
					
					// Queued on the engine's task processor rather than called inline.
					// UpdateWorkspace skips the axis parts while any of them is still null.
					_engine.TaskProcessor.AddTask(() =>
					{
						UpdateWorkspace();
					});

			});

			// Then load the axis assembly with the moving parts 
			_modelContainer.LoadModels(_engine, () =>
			{
				// Fetched here so the queued task captures these exact instances.
				var eX1 = _modelContainer.GetSubEntity(CadModelPart.XAxis1);
				var eX2 = _modelContainer.GetSubEntity(CadModelPart.XAxis2);
				var eY = _modelContainer.GetSubEntity(CadModelPart.YAxis);
				var eZ = _modelContainer.GetSubEntity(CadModelPart.ZAxis);

				// Called before the queued AddChild below, so the axis parts already carry their
				// scaled transforms when they enter the scene.
				UpdateWorkspace();

				_engine.TaskProcessor.AddTask(() =>
				{
					_engine.Root.AddChild(eX1);
					_engine.Root.AddChild(eX2);
					_engine.Root.AddChild(eY);
					_engine.Root.AddChild(eZ);
				});

			});

			_engine.Root.AddChild(_quadTeachXZPlane);
			_engine.Root.AddChild(_quadTeachYZPlane);
			_engine.Root.AddChild(_cubeWorkspace);

            // Init some lights to make the scene more pretty
            _engine.Root.AddChild(new AmbientLight(_engine, new Vector3D(-1, -1, -0.5f), new Vector3D(0.79f, 0.80f, 0.82f)));
			_engine.Root.AddChild(new AmbientLight(_engine, new Vector3D(2, -0.5f, 1.2f), new Vector3D(0.4f, 0.42f, 0.44f)));

            // Init the fps timer
            _timer.Tick += Update;
            _timer.Start();
            // 32 ms gives about 31 updates per second.
            _timer.Interval = 32;
            _stopwatch.Start();

            _cameraController.MoveCameraToDefaultPosition();
		}

		public void AddPosition(IPosition pos)
		{
			// Add a new position for the drawn models - get the pointSphere & container from the pool
			_activePositionModels.Add(new PositionModelContainer(pos, _positionModelPool.Obtain(), _machineWorkSpace));
		}

		public void RemovePosition(IPosition pos)
		{
			// Remove the position from the drawn models
			foreach (var c in _activePositionModels)
			{
				if (ReferenceEquals(c.Position, pos))
				{
					_positionModelPool.Free(c.Model3d);
					// The return right after Remove is required. Continuing the foreach over the
					// modified list would throw. Matching is by reference and only the first match
					// is removed.
					_activePositionModels.Remove(c);
					return;
				}
			}
		}

		public void UpdatePositions(ObservableCollection<IPosition> positions)
		{
			// Clear all
			_activePositionModels.Clear();
            // Both the list and the pool are emptied before refilling, so no container keeps a
            // freed model.
            _positionModelPool.FreeAll();

			// Then add all positions (and yes quite redundant with AddPosition but faster)
			foreach (var p in positions)
			{
				var m = _positionModelPool.Obtain();
				
				_activePositionModels.Add(new PositionModelContainer(p, m, _machineWorkSpace));

				// Update the transformation matrix for the models
				var machineCoordinates = _machineWorkSpace.TransformCoordinatesTo3dSpace(p.X, p.Y, p.Z);
				// Reset to identity because a pooled model may still carry an earlier position.
				m.Transform.ToIdentity().Translate((float)machineCoordinates.X, (float)machineCoordinates.Y, (float)machineCoordinates.Z);
			}
		}

		// Update workspace in case of axis size change
		public void UpdateWorkspace()
		{
			var maxDimension = Math.Max(AxisXSize, AxisYSize);
			_machineWorkSpace.Init(
						new OpenTK.Vector3d(-(AxisXSize / maxDimension) / 2, (AxisYSize / maxDimension) / 2, 0),
						new OpenTK.Vector3d(AxisXSize / maxDimension, AxisYSize / maxDimension, AxisZSize / maxDimension),
						maxDimension
					);

			var eX1 = _modelContainer.GetSubEntity(CadModelPart.XAxis1);
			var eX2 = _modelContainer.GetSubEntity(CadModelPart.XAxis2);
			var eY = _modelContainer.GetSubEntity(CadModelPart.YAxis);
			var eZ = _modelContainer.GetSubEntity(CadModelPart.ZAxis);

			if (eX1 != null && eX2 != null && eY != null && eZ != null)
			{
					// With 270/270 cm the X scale is 1 + 0.5 = 1.5. X shifts by -((0.5 + 270) *
					// 0.9 / 270) / 2 ≈ -0.451. Y shifts by -0.1 - 0.5 = -0.6 here and +0.6 for
					// eX2.
					eX1.Transform.ToIdentity()
						.Scale((float)(AxisXSize / maxDimension) + AxisXOversize, 1, 1)
						.Translate(-(float)((AxisXOversize + AxisXSize) * 0.9f / AxisXSize) / 2, -(AxisXOversizeOffset) - (float)(AxisYSize / maxDimension) / 2, 0);

					eX2.Transform.ToIdentity()
						.Scale((float)(AxisXSize / maxDimension) + AxisXOversize, 1, 1)
						.Translate(-(float)((AxisXOversize + AxisXSize) * 0.9f / AxisXSize) / 2, (AxisXOffsetY) + (float)(AxisYSize / maxDimension) / 2, 0);

					// With 270 cm the Y scale is 1 + 0.2 = 1.2, placed at X = 0.5 (the +X edge).
					eY.Transform.ToIdentity()
						.Scale(1, (float)(AxisYSize / maxDimension) + AxisZOversize, 1)
						.Translate((float)(AxisXSize / maxDimension) / 2 + AxisZYOffsetX, 0, 0);

					// With 70 of 270 cm the Z scale is 0.259 + 0.2 ≈ 0.459 and Z shifts by -(2 *
					// 0.259 + 0.1) ≈ -0.619. X and Y shift by 0.5.
					eZ.Transform.ToIdentity()
						.Scale(1, 1, (float)(AxisZSize / maxDimension) + AxisZOversize)
						.Translate((float)(AxisXSize / maxDimension) / 2 + AxisZYOffsetX, (float)(((AxisYSize / 2) / maxDimension)), (float)(-((2 * AxisZSize / maxDimension) + 0.1f)));
			}

			_quadWorkspaceTopXYPlane.Transform.ToIdentity()
				.Translate((float)_machineWorkSpace.ZeroPosition.X, (float)_machineWorkSpace.ZeroPosition.Y, (float)_machineWorkSpace.HighXYPlane.DistanceFromOrigin)
				.Scale((float)_machineWorkSpace.WorkspaceSize.X, (float)_machineWorkSpace.WorkspaceSize.Y, (float)_machineWorkSpace.WorkspaceSize.Z);

			_quadWorkspaceBottomXYPlane.Transform.ToIdentity()
				.Translate((float)_machineWorkSpace.ZeroPosition.X, (float)_machineWorkSpace.ZeroPosition.Y, (float)_machineWorkSpace.LowXYPlane.DistanceFromOrigin)
				.Scale((float)_machineWorkSpace.WorkspaceSize.X, (float)_machineWorkSpace.WorkspaceSize.Y, (float)_machineWorkSpace.WorkspaceSize.Z);

			// Unlike the two planes, the Y scale is negated here, mirroring the cube on Y.
			_cubeWorkspace.Transform.ToIdentity()
				.Translate((float)_machineWorkSpace.ZeroPosition.X, (float)_machineWorkSpace.ZeroPosition.Y, (float)_machineWorkSpace.HighXYPlane.DistanceFromOrigin)
				.Scale((float)_machineWorkSpace.WorkspaceSize.X, (float)-_machineWorkSpace.WorkspaceSize.Y, (float)_machineWorkSpace.WorkspaceSize.Z);
			
		}

		/// <summary>
		/// Only the mode changes. The teach sphere stays where it is until the next mouse move
		/// parks it.
		/// </summary>
		public void AbortTeachPosition()
		{
			_currentMode = Mode.ViewMode;
		}

		/// <summary>
		/// Every position model loses all its children first, so the previous marker is gone.
		/// </summary>
		public void UpdateSelection(int index)
		{
			// Remove all
			foreach (var c in _activePositionModels)
			{
				c.Model3d.RemoveAllChildren();
			}

			// If it is valid, add the selection marker
			if (index >= _activePositionModels.Count || index < 0)
				return;

			// One marker instance is shared, so at most one position shows it. Any index outside
			// [0, Count) leaves nothing selected.
			_activePositionModels[index].Model3d.AddChild(_positionSelectionPointSphere);
		}

		public void MoveCameraToDefaultPosition()
		{
			_cameraController.MoveCameraToDefaultPosition();
		}

		public void MoveCameraToPosition(float x, float y, float z, float yaw, float pitch)
		{
			_cameraController.MoveCameraToPosition(x, y, z, yaw, pitch);
		}

	    public void StartTeachPosition()
	    {
            _currentMode = Mode.TeachXYMode;
            // Moves the camera over the workspace centre, with yaw 345 and pitch 250, for picking
            // on the surface.
            _cameraController.MoveCameraToPosition((float)_machineWorkSpace.WorkspaceCenterPos.X, 0, (float)(_machineWorkSpace.WorkspaceCenterPos.Z), 345, 250, 5);
        }

		public void MouseWheelHandler(float delta)
		{
			// A delta of 120 multiplies the scale by 1 - 0.24 = 0.76 and a delta of -120 by 1.24.
			// The result is clamped to [0.1, 10].
			_cameraController.CameraSphereScale *= 1 + (delta * -0.002f);

			if (_cameraController.CameraSphereScale < 0.1f)
				_cameraController.CameraSphereScale = 0.1f;

			if (_cameraController.CameraSphereScale > 10.0f)
				_cameraController.CameraSphereScale = 10.0f;

			_cameraController.ApplyCameraSphereTransforms();
		}

		/// <summary>
		/// positionRel is a fraction of the control size. For example, 0.5 on an 800 px wide
		/// control gives 400 px.
		/// </summary>
		public void MouseDownHandler(Point positionRel, bool leftPressed, bool middlePressed, bool rightPressed)
		{
            // On mouse down, update the position
            _lastMouseX = _glControl.Width * (float)positionRel.X;
            _lastMouseY = _glControl.Height * (float)positionRel.Y;

            // Only if left mouse button was pressed 
			if (leftPressed && _machineWorkSpace.HighXYPlane != null && _currentMode == Mode.TeachXYMode)
			{
				// Set only here, so MouseUp commits only drags that began with a left press in
				// TeachXYMode.
				_teachStarted = true;

				// Update the pointSphere using the highest XY plane of the workspace (as the most likely plane that the pointSphere is on)
				var ray = Math3d.getPickRay(_glControl.Width * (float)positionRel.X, _glControl.Height * (float)positionRel.Y, _glControl.Width, _glControl.Height, _cameraController.GetViewProjectionMatrix());
				// IntersectLine takes two points on the ray, origin and origin + direction.
				var teachPointPosition = _machineWorkSpace.HighXYPlane.IntersectLine(ray.Origin, ray.Origin + ray.Direction);

				_machineWorkSpace.CurrentTeachPointPositionX = teachPointPosition.X;
				_machineWorkSpace.CurrentTeachPointPositionY = teachPointPosition.Y;
				_machineWorkSpace.CurrentTeachPointPositionZ = teachPointPosition.Z;

				_teachPointSphere.Transform.ToIdentity().Translate((float)_machineWorkSpace.CurrentTeachPointPositionX, (float)_machineWorkSpace.CurrentTeachPointPositionY, (float)_machineWorkSpace.CurrentTeachPointPositionZ);
				CurrentTeachPointPositionChanged?.Invoke(this, new EventArgs());

			    Console.WriteLine($"The pos: {_machineWorkSpace.CurrentTeachPositionXWorkspaceConverted}, {_machineWorkSpace.CurrentTeachPositionYWorkspaceConverted}, {_machineWorkSpace.CurrentTeachPositionZWorkspaceConverted}");
			}
		}

		public void MouseUpHandler(Point positionRel, bool leftPressed, bool middlePressed, bool rightPressed)
		{
			// On mouse up event in teach mode, set the teach mode off again
			if (_teachStarted && !leftPressed)
			{
				// A teach ends only if it began with a left press in TeachXYMode and left is now
				// released.
				if ((_currentMode == Mode.TeachXYMode) || (_currentMode == Mode.TeachZMode))
				{
					_teachStarted = false;
					_currentMode = Mode.ViewMode;
					// Raised while CurrentTeachPointPosition* still hold the taught values.
					// Nothing here resets them.
					TeachedPosition?.Invoke(this, new EventArgs());

					_cameraController.MoveCameraToDefaultPosition();
					// Added to the current transform without ToIdentity. The next Z drag resets
					// these transforms before they are shown.
					_quadTeachXZPlane.Transform.Translate(0, 1000, 0);
					_quadTeachYZPlane.Transform.Translate(0, 1000, 0);

					// remove the temp cylinders
					_engine.Root.RemoveChild(_cylinderXAxis);
					_engine.Root.RemoveChild(_cylinderYAxis);
					_engine.Root.RemoveChild(_cylinderZAxis);

					// move teach pointSphere out of view
					_teachPointSphere.Transform.ToIdentity().Translate(0, 1000, 0);
				}
			}
		}

		public void MouseMoveHandler(Point positionRel, bool leftPressed, bool middlePressed, bool rightPressed)
		{
			// The difference is last minus current, so moving right or down gives negatives. The
			// last position is refreshed only in MouseDown and while middle is held.
			var xDiff = _lastMouseX - (float)positionRel.X * _glControl.Width;
			var yDiff = _lastMouseY - (float)positionRel.Y * _glControl.Height;

			if (middlePressed)
			{
				// MIDDLE mouse button pressed -> Rotate camera

				if (_shiftPressed)
				{
					// Zoom in or out with the MIDDLE mouse button, SHIFT button pressed
					_cameraController.CameraSpherePositionZ += yDiff * 0.01f;

					// 0.01 per pixel. 100 px of vertical drag moves across half of the [-1, 1]
					// range.
					if (_cameraController.CameraSpherePositionZ < -1.0f)
					{
						_cameraController.CameraSpherePositionZ = -1.0f;
					}

					if (_cameraController.CameraSpherePositionZ > 1.0f)
					{
						_cameraController.CameraSpherePositionZ = 1.0f;
					}

					_cameraController.ApplyCameraSphereTransforms();
				}
				else
				{
					// Rotate all cameras
					_cameraController.CameraSpherePitch += yDiff * AxisZOversize;

					// At 0.2 degrees per pixel, 10 px turns 2 degrees. A single wrap keeps the
					// angle in [0, 360] while one move stays under 1800 px.
					if (_cameraController.CameraSpherePitch > 360.0f)
						_cameraController.CameraSpherePitch -= 360.0f;

					if (_cameraController.CameraSpherePitch < 0.0f)
						_cameraController.CameraSpherePitch += 360.0f;

					_cameraController.CameraSphereYaw -= xDiff * AxisZOversize;

					if (_cameraController.CameraSphereYaw > 360.0f)
						_cameraController.CameraSphereYaw -= 360.0f;

					if (_cameraController.CameraSphereYaw < 0.0f)
						_cameraController.CameraSphereYaw += 360.0f;

					_cameraController.ApplyCameraSphereTransforms();
				}

                // Update the current viewport position
                _lastMouseX = (float)positionRel.X * _glControl.Width;
                _lastMouseY = (float)positionRel.Y * _glControl.Height;
			}

		    // The first left-drag move in teach mode switches to TeachZMode. The cylinders are
		    // added only on that switch, so they are never added twice per teach.
		    if (leftPressed && (_currentMode == Mode.TeachXYMode || _currentMode == Mode.TeachZMode))
			{
				// The lift is going up or down, so add one cylinder for the teaching mode (to not have it in permanent view)
			    if (_currentMode != Mode.TeachZMode)
			    {
			        _engine.Root.AddChild(_cylinderYAxis);
			        _engine.Root.AddChild(_cylinderXAxis);
			        _engine.Root.AddChild(_cylinderZAxis);
			        _currentMode = Mode.TeachZMode;
			    }
					
			    var ray = Math3d.getPickRay((float)positionRel.X * _glControl.Width, (float)positionRel.Y * _glControl.Height, 
												_glControl.Width, _glControl.Height, _cameraController.GetViewProjectionMatrix());

			    // Plane built from the Y normal and the taught Y. Only the hit's Z is taken, so X
			    // and Y keep the values picked on the surface and the drag sets height only.
			    Plane teachPlane = new Plane(new OpenTK.Vector3d(0, 1, 0), _machineWorkSpace.CurrentTeachPointPositionY);
			    var teachPointPosition = teachPlane.IntersectLine(ray.Origin, ray.Origin + ray.Direction);

			    //X StaticParameters
			    _machineWorkSpace.CurrentTeachPointPositionZ = teachPointPosition.Z;

				
			    // Update pointSphere and yz/xz plane
			    _teachPointSphere.Transform.ToIdentity()
			        .Translate((float)_machineWorkSpace.CurrentTeachPointPositionX, (float)_machineWorkSpace.CurrentTeachPointPositionY,
			            (float)_machineWorkSpace.CurrentTeachPointPositionZ);

			    // Y extent = size Y - (zero Y - Y). With zero Y 0.5, size 1 and Y 0.2 this is 1 -
			    // 0.3 = 0.7.
			    _quadTeachYZPlane.Transform.ToIdentity()
			        .Translate((float)_machineWorkSpace.CurrentTeachPointPositionX, (float)_machineWorkSpace.CurrentTeachPointPositionY,
			            (float)_machineWorkSpace.CurrentTeachPointPositionZ)
			        .Scale(1f, (float)(_machineWorkSpace.WorkspaceSize.Y - (_machineWorkSpace.ZeroPosition.Y - _machineWorkSpace.CurrentTeachPointPositionY)),
			            (float)(_machineWorkSpace.CurrentTeachPointPositionZ - _machineWorkSpace.ZeroPosition.Z));

			    // X extent = size X - (X - zero X). With zero X -0.5, size 1 and X 0.1 this is 1 -
			    // 0.6 = 0.4. The Z extent is height above zero Z.
			    _quadTeachXZPlane.Transform.ToIdentity()
			        .Translate((float)_machineWorkSpace.CurrentTeachPointPositionX, (float)_machineWorkSpace.CurrentTeachPointPositionY,
			            (float)_machineWorkSpace.CurrentTeachPointPositionZ)
			        .Scale(
			            (float)(_machineWorkSpace.WorkspaceSize.X - (_machineWorkSpace.CurrentTeachPointPositionX - _machineWorkSpace.ZeroPosition.X)),
			            1f, (float)(_machineWorkSpace.CurrentTeachPointPositionZ - _machineWorkSpace.ZeroPosition.Z));

			    // Update cylinders for teach mode
			    _cylinderYAxis.Transform.ToIdentity()
			        .Translate((float)_machineWorkSpace.CurrentTeachPointPositionX, (float)_machineWorkSpace.CurrentTeachPointPositionY,
			            (float)_machineWorkSpace.CurrentTeachPointPositionZ)
			        .Scale(1f, (float)(_machineWorkSpace.WorkspaceSize.Y - (_machineWorkSpace.ZeroPosition.Y - _machineWorkSpace.CurrentTeachPointPositionY)), 1f);

			    // The cylinders span the same lengths as the planes. Their unit length comes from
			    // the mesh scale set in Init.
			    _cylinderXAxis.Transform.ToIdentity()
			        .Translate((float)_machineWorkSpace.CurrentTeachPointPositionX, (float)_machineWorkSpace.CurrentTeachPointPositionY,
			            (float)_machineWorkSpace.CurrentTeachPointPositionZ)
			        .Scale((float)(_machineWorkSpace.WorkspaceSize.X - (_machineWorkSpace.CurrentTeachPointPositionX - _machineWorkSpace.ZeroPosition.X)),
			            1f, 1f);

			    _cylinderZAxis.Transform.ToIdentity()
			        .Translate((float)_machineWorkSpace.CurrentTeachPointPositionX, (float)_machineWorkSpace.CurrentTeachPointPositionY,
			            (float)_machineWorkSpace.CurrentTeachPointPositionZ)
			        .Scale(1f, 1f, (float)(_machineWorkSpace.CurrentTeachPointPositionZ - _machineWorkSpace.ZeroPosition.Z));

			    CurrentTeachPointPositionChanged?.Invoke(this, new EventArgs());
			}
			else
			{
				if (_currentMode == Mode.TeachXYMode)
				{
					// The lift is up, so the teaching is in XY mode -> update the XY plane to the current position
					// Update the pointSphere using the highest XY plane of the workspace (as the most likely plane that the pointSphere is on)

					var ray = Math3d.getPickRay((float)positionRel.X * _glControl.Width, (float)positionRel.Y * _glControl.Height, _glControl.Width, _glControl.Height, _cameraController.GetViewProjectionMatrix());
					var teachPointPosition = _machineWorkSpace.HighXYPlane.IntersectLine(ray.Origin, ray.Origin + ray.Direction);

					_machineWorkSpace.CurrentTeachPointPositionX = teachPointPosition.X;
					_machineWorkSpace.CurrentTeachPointPositionY = teachPointPosition.Y;
					_machineWorkSpace.CurrentTeachPointPositionZ = teachPointPosition.Z;

					_teachPointSphere.Transform.ToIdentity().Translate((float)_machineWorkSpace.CurrentTeachPointPositionX, (float)_machineWorkSpace.CurrentTeachPointPositionY, (float)_machineWorkSpace.CurrentTeachPointPositionZ); 
					CurrentTeachPointPositionChanged?.Invoke(this, new EventArgs());
				}
				else
				{
				    // Outside teaching, every mouse move parks the teach sphere again.
				    _teachPointSphere.Transform.ToIdentity().Translate(0, 1000, 0);
				}
			}
		}

		// Set the shift modifier - this is needed as the mouse move event does not tell us if the shift key is pressed
		// as event parameter
		public void SetShiftModifier (bool value)
		{
			_shiftPressed = value;
		}

		// Set the control modifier - this is needed as the mouse move event does not tell us if the control key is pressed
		// as event parameter
		public void SetControlModifier (bool value)
		{
			_controlPressed = value;
		}

		private void Update(object sender, EventArgs e)
		{
		    // Restarting after each read makes Elapsed the time since the previous tick, in
		    // seconds.
		    _totalTime += (_stopwatch.Elapsed.TotalMilliseconds / 1000d);
		    _cameraController.UpdateTime(_stopwatch.Elapsed.TotalMilliseconds / 1000d);
		    _stopwatch.Restart();

		    // The pulse scales between 0.85 and 1.15 with a period of pi, about 3.14 s. It
		    // overwrites the selection sphere's whole transform each tick, so it cannot carry an
		    // offset.
		    _teachSelectionSphere.Transform.ToIdentity().Scale((float)Math.Sin(_totalTime*2) * 0.15f + 1.0f);
		    _positionSelectionSphere.Transform.ToIdentity().Scale((float)Math.Sin(_totalTime*2) * 0.15f + 1.0f);

            // Update camera fling / flu
		    _cameraController.HandleAnimations();

            // invalidate and force update to avoid WPF to not get any Draw events
            _glControl.Invalidate();
		    _glControl.Update();

		    Render(_glControl, null);
		}

		private void Render(object sender, PaintEventArgs args)
		{
			RenderingBegin?.Invoke(this, EventArgs.Empty);
            GL.ClearColor(0, 0, 0, 1);
            GL.Clear(ClearBufferMask.ColorBufferBit);
			_engine.Render();
			_glControl.SwapBuffers();

			// The sender is the GLControl, not this instance.
			NewScene?.Invoke(_glControl, new EventArgs());
		}

		protected void OnRenderSizeChanged(object sender, EventArgs e)
		{
			// Update the viewport AND projection matrix of the camera controller
			var width = _glControl.Width;
			var height = _glControl.Height;

		    // Width and height are floored at 10 px, so a minimized or collapsed host, which can
		    // report 0, never reaches the projection.
		    if (width <= 10)
		        width = 10;

		    if (height <= 10)
		        height = 10;

            _cameraController.UpdateViewPortAndProjection(width, height);
		}

		private void CameraControllerOnViewPortChangedEvent(object sender, EventArgs eventArgs)
		{
			CameraViewportChangedEvent?.Invoke(this, new EventArgs());
		}

	}
}
