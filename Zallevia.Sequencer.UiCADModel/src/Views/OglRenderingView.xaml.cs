/*
 * Wraps an OglRendering engine in a WPF view. Bound dependency properties (positions, selection,
 * scale, view mode, camera viewport, hardware limits) forward their changes to the engine, and
 * engine events flow back into the teach-position and scale properties and the teach-finished
 * command. Mouse and left Shift/Ctrl input is forwarded with coordinates normalized to the view
 * size. The engine draws into a WindowsFormsHost that is visible only while a scene renders. After
 * each frame, the GL framebuffer is copied into a WPF image and the host is hidden again, so the
 * image shows the last frame.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using OGLEngine;
using Zallevia.Sequencer.Entities;
using Zallevia.Sequencer.UiCADModel.Views.Util3d;

using Microsoft.Practices.Prism.Commands;

using OpenTK;
using OpenTK.Graphics.OpenGL; //PixelType

using Point = System.Windows.Point;
using Size = System.Drawing.Size;
using System.Collections.ObjectModel;

namespace Zallevia.Sequencer.UiCADModel.Views
{
  /// <summary>
  /// Interaktionslogik für OglRenderingView.xaml
  /// </summary>
  public partial class OglRenderingView
  {
    /// <summary>
    /// The three teach coordinates have no change callback, so setting them from outside does not
    /// move the engine's teach point; only OglRenderingOnCurrentTeachPointPositionChanged fills
    /// them.
    /// </summary>
    public static readonly DependencyProperty CadTeachPositionXProperty =
      DependencyProperty.Register("CadTeachPositionX", typeof(double), typeof(OglRenderingView), new FrameworkPropertyMetadata(0.0001));

    public static readonly DependencyProperty CadTeachPositionYProperty =
      DependencyProperty.Register("CadTeachPositionY", typeof(double), typeof(OglRenderingView), new FrameworkPropertyMetadata(0.0001));

    public static readonly DependencyProperty CadTeachPositionZProperty =
      DependencyProperty.Register("CadTeachPositionZ", typeof(double), typeof(OglRenderingView), new FrameworkPropertyMetadata(0.0001));

    /// <summary>
    /// All three hardware limits share HardwareLimitPropertyChangedCallback, so a change to any one
    /// of them pushes all three sizes to the engine again.
    /// </summary>
    public static readonly DependencyProperty HardwareLimitXProperty =
      DependencyProperty.Register("HardwareLimitX", typeof(double), typeof(OglRenderingView), 
      new FrameworkPropertyMetadata(0.0001, HardwareLimitPropertyChangedCallback));

    public static readonly DependencyProperty HardwareLimitYProperty =
      DependencyProperty.Register("HardwareLimitY", typeof(double), typeof(OglRenderingView),
      new FrameworkPropertyMetadata(0.0001, HardwareLimitPropertyChangedCallback));

    public static readonly DependencyProperty HardwareLimitZProperty =
      DependencyProperty.Register("HardwareLimitZ", typeof(double), typeof(OglRenderingView),
      new FrameworkPropertyMetadata(0.0001, HardwareLimitPropertyChangedCallback));

    /// <summary>
    /// This has no default value; the view runs the command only when one is bound and
    /// CanExecute(null) returns true.
    /// </summary>
    public static readonly DependencyProperty CadTeachFinishedCommandProperty =
      DependencyProperty.Register("CadTeachFinishedCommand", typeof(ICommand), typeof(OglRenderingView));

    /// <summary>
    /// Replacing the collection moves the CollectionChanged subscription from the old collection to
    /// the new one; see OnPositionsChanged.
    /// </summary>
    public static readonly DependencyProperty PositionsProperty =
      DependencyProperty.Register("Positions", typeof(ObservableCollection<IPosition>), typeof(OglRenderingView), new FrameworkPropertyMetadata(null, PositionsPropertyChangedCallback));

    /// <summary>
    /// The default -1 is passed to the engine unchanged; this view does no range checking.
    /// </summary>
    public static readonly DependencyProperty SelectedPositionIndexProperty =
      DependencyProperty.Register("SelectedPositionIndex", typeof (int),
      typeof (OglRenderingView), new FrameworkPropertyMetadata(-1, SelectedPositionIndexPropertyChangedCallback));

    /// <summary>
    /// The default 10.0 reaches the engine as a float through OnScaleChanged.
    /// </summary>
    public static readonly DependencyProperty ScaleProperty =
      DependencyProperty.Register("Scale", typeof(double), typeof(OglRenderingView),
      new FrameworkPropertyMetadata(10.0, ScalePropertyChangedCallback));

    public static readonly DependencyProperty CurrentViewModeProperty =
      DependencyProperty.Register("CurrentViewMode", typeof(ViewModes), typeof(OglRenderingView),
      new FrameworkPropertyMetadata(ViewModes.NormalMode, CurrentViewModePropertyChangedCallback));

    /// <summary>
    /// The callback fires only when the value actually changes, so setting the type it already has
    /// does not move the camera again.
    /// </summary>
    public static readonly DependencyProperty CurrentCameraViewportTypeProperty =
      DependencyProperty.Register("CurrentCameraViewportType", typeof (CameraViewportType), typeof (OglRenderingView),
      new FrameworkPropertyMetadata(CameraViewportType.Isometric, CurrentCameraViewportTypePropertyChangedCallback));

    /// <summary>Property for the 3D view when in teach mode.</summary>
    public double CadTeachPositionX
    {
      get { return (double)GetValue(CadTeachPositionXProperty); }
      set { SetValue(CadTeachPositionXProperty, value); }
    }

    /// <summary>Property for the 3D view when in teach mode.</summary>
    public double CadTeachPositionY
    {
      get { return (double)GetValue(CadTeachPositionYProperty); }
      set { SetValue(CadTeachPositionYProperty, value); }
    }

    /// <summary>Property for the 3D view when in teach mode.</summary>
    public double CadTeachPositionZ
    {
      get { return (double)GetValue(CadTeachPositionZProperty); }
      set { SetValue(CadTeachPositionZProperty, value); }
    }

    /// <summary>X Hardware limit expressed in meter.</summary>
    public double HardwareLimitX
    {
      get { return (double)GetValue(HardwareLimitXProperty); }
      set { SetValue(HardwareLimitXProperty, value); }
    }

    /// <summary>Y Hardware limit expressed in meter.</summary>
    public double HardwareLimitY
    {
      get { return (double)GetValue(HardwareLimitYProperty); }
      set { SetValue(HardwareLimitYProperty, value); }
    }

    /// <summary>Z Hardware limit expressed in meter.</summary>
    public double HardwareLimitZ
    {
      get { return (double)GetValue(HardwareLimitZProperty); }
      set { SetValue(HardwareLimitZProperty, value); }
    }

    public ICommand CadTeachFinishedCommand
    {
      get { return (ICommand)GetValue(CadTeachFinishedCommandProperty); }
      set { SetValue(CadTeachFinishedCommandProperty, value); }
    }

    /// <summary>
    /// Determines the view mode of the render view.
    /// </summary>
    public ViewModes CurrentViewMode
    {
      get { return (ViewModes) GetValue(CurrentViewModeProperty); }
      set { SetValue(CurrentViewModeProperty, value); }
    }

    /// <summary>
    /// Determines the camera viewport of the render view.
    /// </summary>
    public CameraViewportType CurrentCameraViewportType
    {
      get { return (CameraViewportType)GetValue(CurrentCameraViewportTypeProperty); }
      set { SetValue(CurrentCameraViewportTypeProperty, value); }
    }

    /// <summary>
    /// The engine the whole view forwards to. It is created in the constructor and shared by every
    /// callback and input handler.
    /// </summary>
    private OglRendering _oglRendering;
    public ObservableCollection<IPosition> Positions
    {
      get { return (ObservableCollection<IPosition>)GetValue(PositionsProperty); }
      set { SetValue(PositionsProperty, value); }
    }

    public int SelectedPositionIndex
    {
      get { return (int)GetValue(SelectedPositionIndexProperty); }
      set { SetValue(SelectedPositionIndexProperty, value); }
    }

    public double Scale
    {
      get { return (double) GetValue(ScaleProperty); }
      set { SetValue(ScaleProperty, value); }
    }

    /// <summary>
    /// These are plain properties, not dependency properties; they are assigned once in the
    /// constructor and each calls straight into the engine.
    /// </summary>
    public DelegateCommand DefaultCameraPositionCommand { get; set; }
    public DelegateCommand TeachCameraPositionCommand { get; set; }

    public OglRenderingView()
    {
      // The engine is created and its events are wired before InitializeComponent, because
      // WFHInitialized hands the host to _oglRendering.Init and needs the instance to exist.
      _oglRendering = new OglRendering();
      _oglRendering.CurrentTeachPointPositionChanged += OglRenderingOnCurrentTeachPointPositionChanged;
      _oglRendering.TeachedPosition += OglRenderingOnTeachedPosition;
      _oglRendering.NewScene += OglRenderingOnNewScene;
      _oglRendering.RenderingBegin += OglRenderingOnBeginNewScene;
      _oglRendering.CameraViewportChangedEvent += OglRenderingOnCameraViewportChangedEvent;

      DefaultCameraPositionCommand = new DelegateCommand(DefaultCameraPositionCommandExecute);
      TeachCameraPositionCommand = new DelegateCommand(TeachCameraPositionCommandExecute);

      InitializeComponent();
      // Focusable, together with the Focus() call in OnMouseDown, lets the preview key handlers
      // receive the Shift and Ctrl presses that are forwarded as modifiers.
      Focusable = true;
      MouseDown += OnMouseDown;
      MouseUp += OnMouseUp;
      MouseMove += OnMouseMove;
      PreviewKeyDown += OnKeyDownHandler;
      PreviewKeyUp += OnKeyUpHandler;
      MouseWheel += OnMouseWheel;
      // The host stays hidden until the engine raises RenderingBegin; until then only the image
      // element is shown.
      WindowsFormsHostCadRendering.Visibility = Visibility.Hidden;

    }

    private void DefaultCameraPositionCommandExecute()
    {
      _oglRendering.MoveCameraToDefaultPosition();
    }

    private void TeachCameraPositionCommandExecute()
    {
      _oglRendering.StartTeachPosition();
    }

    /// <summary>
    /// Raised by the engine once a teach ends, and used to notify the bound command.
    /// </summary>
    private void OglRenderingOnTeachedPosition(object sender, EventArgs eventArgs)
    {
      if (CadTeachFinishedCommand != null && CadTeachFinishedCommand.CanExecute(null))
      {
        CadTeachFinishedCommand.Execute(null);
      }
    }

    /// <summary>
    /// Each static callback casts the changed object to this view and forwards to an instance
    /// method.
    /// </summary>
    private static void ScalePropertyChangedCallback(DependencyObject dependencyObject,
      DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var oglRenderingView = dependencyObject as OglRenderingView;
      oglRenderingView.OnScaleChanged(dependencyPropertyChangedEventArgs);
    }

    private static void CurrentViewModePropertyChangedCallback(DependencyObject dependencyObject,
    DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var oglRenderingView = dependencyObject as OglRenderingView;
      oglRenderingView.OnViewModeChanged(dependencyPropertyChangedEventArgs);
    }

    private static void CurrentCameraViewportTypePropertyChangedCallback(DependencyObject dependencyObject,
      DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var oglRenderingView = dependencyObject as OglRenderingView;
      oglRenderingView.CurrentCameraViewportTypeChanged(dependencyPropertyChangedEventArgs);
    }

    private static void HardwareLimitPropertyChangedCallback(DependencyObject dependencyObject,
      DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var oglRenderingView = dependencyObject as OglRenderingView;
      oglRenderingView.HardwareLimitsChanged(dependencyPropertyChangedEventArgs);
    }

    private void OnViewModeChanged(DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var newViewMode = (ViewModes) dependencyPropertyChangedEventArgs.NewValue;
      // Only TeachMode starts teaching; every other mode aborts it, so leaving teach mode toward
      // any mode cancels a teach that has not finished.
      if (newViewMode == ViewModes.TeachMode)
      {
        _oglRendering.StartTeachPosition();
      }
      else
      {
        _oglRendering.AbortTeachPosition();
      }
    }

    private void OnScaleChanged(DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      // The comparison is done in float to break a feedback loop. The camera-changed handler
      // writes Scale from CameraSphereScale; for example 12.5f becomes 12.5, which converts back
      // to 12.5f, equals the engine value, and is not written again.
      if (_oglRendering.CameraSphereScale != (float)(double)dependencyPropertyChangedEventArgs.NewValue)
      {
        _oglRendering.CameraSphereScale = (float)(double)dependencyPropertyChangedEventArgs.NewValue;
      }
    }

    private void CurrentCameraViewportTypeChanged(DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      // There is no case for Custom, so when OglRenderingOnCameraViewportChangedEvent sets Custom,
      // the camera stays where the user left it.
      switch (CurrentCameraViewportType)
      {
        case CameraViewportType.Isometric:
          _oglRendering.MoveCameraToDefaultPosition();
          break;
        case CameraViewportType.Top:
          _oglRendering.MoveCameraToPosition(0, 0, 0, 360, 180);
          break;
        case CameraViewportType.Front:
          _oglRendering.MoveCameraToPosition(0, 0, 0, 360, 270);
          break;
        case CameraViewportType.Right:
          _oglRendering.MoveCameraToPosition(0, 0, 0, 270, 270);
          break;
      }
    }

    private void HardwareLimitsChanged(DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      // The method reads the current values of all three properties rather than the event
      // arguments, so it does not matter which limit triggered the call.
      _oglRendering.AxisXSize = HardwareLimitX;
      _oglRendering.AxisYSize = HardwareLimitY;
      _oglRendering.AxisZSize = HardwareLimitZ;
      _oglRendering.UpdateWorkspace();
    }

    private static void PositionsPropertyChangedCallback(DependencyObject dependencyObject,
      DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var oglRenderingView = dependencyObject as OglRenderingView;
      oglRenderingView.OnPositionsChanged(dependencyPropertyChangedEventArgs);
    }

    private void OnPositionsChanged(DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      // Only the subscription moves here. Items already in the new collection reach the engine
      // only through later Add, Reset or Replace events.
      if (dependencyPropertyChangedEventArgs.OldValue != null)
      {
        (dependencyPropertyChangedEventArgs.OldValue as ObservableCollection<IPosition>).CollectionChanged -= PositionsOnCollectionChanged;
      }
      if (dependencyPropertyChangedEventArgs.NewValue != null)
      {
        (dependencyPropertyChangedEventArgs.NewValue as ObservableCollection<IPosition>).CollectionChanged += PositionsOnCollectionChanged;
      }
    }

    private static void SelectedPositionIndexPropertyChangedCallback(DependencyObject dependencyObject,
      DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      var oglRenderingView = dependencyObject as OglRenderingView;
      oglRenderingView.OnSelectedPositionIndexChanged(dependencyPropertyChangedEventArgs);
    }

    private void OnSelectedPositionIndexChanged(DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {
      //update the OGL selection
      var selectedPositionIndex = (int)dependencyPropertyChangedEventArgs.NewValue;
      // The raw index, including -1, is passed to the engine.
      _oglRendering.UpdateSelection(selectedPositionIndex);
    }

    private void PositionsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
      // Add and Remove are applied item by item. Reset and Replace rebuild the engine's list from
      // the whole Positions collection and then apply the current selection again. Move matches
      // none of the branches.
      if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Add)
      {
        foreach (IPosition newPosition in notifyCollectionChangedEventArgs.NewItems)
        {
          _oglRendering.AddPosition(newPosition);
        }
      }
      if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Remove)
      {
        foreach (IPosition removedPosition in notifyCollectionChangedEventArgs.OldItems)
        {
          _oglRendering.RemovePosition(removedPosition);
        }
      }
      if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Reset
          || notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Replace)
      {
        _oglRendering.UpdatePositions(Positions);
        _oglRendering.UpdateSelection(SelectedPositionIndex);
      }
    }

    private void OglRenderingOnBeginNewScene(object sender, EventArgs eventArgs)
    {
      // The host is shown while the engine draws; OglRenderingOnNewScene hides it again once the
      // frame has been copied.
      WindowsFormsHostCadRendering.Visibility = Visibility.Visible;
    }

    private void OglRenderingOnNewScene(object sender, EventArgs eventArgs)
    {
      var gLControl = (OpenTK.GLControl)sender;
      // A Bitmap cannot be created with a zero width or height, so a control that is collapsed or
      // not yet laid out skips the snapshot.
      if (gLControl.Width == 0 || gLControl.Height == 0)
      {
        return;
      }

      var bitmap = new Bitmap(gLControl.Width, gLControl.Height);

      BitmapData data = bitmap.LockBits(gLControl.ClientRectangle, System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

      // GL.Finish blocks until all queued drawing is complete, so ReadPixels sees the finished
      // frame. The Bgr byte order matches how Format24bppRgb stores each pixel in memory.
      GL.Finish();
      GL.ReadPixels(0, 0, gLControl.Width, gLControl.Height, OpenTK.Graphics.OpenGL.PixelFormat.Bgr, PixelType.UnsignedByte, data.Scan0);
      bitmap.UnlockBits(data);
      // OpenGL returns rows from the bottom up. Rotate180FlipX is the same as a vertical flip,
      // which puts the first row at the top.
      bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

      var stream = new MemoryStream();
      // The frame goes through a BMP stream to become a WPF BitmapImage. The stream is rewound
      // before decoding because Save leaves its position at the end.
      bitmap.Save(stream, ImageFormat.Bmp);
      bitmap.Dispose();

      var bi = new BitmapImage();
      bi.BeginInit();
      stream.Seek(0, SeekOrigin.Begin);
      bi.StreamSource = stream;
      bi.EndInit();

      RenderOutputImage.Source = bi;

      // The host is hidden so that the static frame in RenderOutputImage is visible in its place.
      WindowsFormsHostCadRendering.Visibility = Visibility.Hidden;
    }

    private void WFHInitialized(object sender, EventArgs args)
    {
      _oglRendering.Init((WindowsFormsHost)sender);
    }

    private void OglRenderingOnCurrentTeachPointPositionChanged(object sender, EventArgs eventArgs)
    {
      // Copying the engine's teach point into the dependency properties lets bindings observe it.
      CadTeachPositionX = _oglRendering.CurrentTeachPointPositionX;
      CadTeachPositionY = _oglRendering.CurrentTeachPointPositionY;
      CadTeachPositionZ = _oglRendering.CurrentTeachPointPositionZ;
    }

    private void OnMouseWheel(object sender, MouseWheelEventArgs mouseWheelEventArgs)
    {
      _oglRendering.MouseWheelHandler(mouseWheelEventArgs.Delta);
    }

    private void OnMouseMove(object sender, MouseEventArgs mouseEventArgs)
    {
      Point position = mouseEventArgs.GetPosition(this);

      // The position is normalized to the range 0..1 of the view; for example, x = 200 in a view
      // 400 wide becomes 0.5. The same scaling is used for up and down events.
      position.X /= ActualWidth;
      position.Y /= ActualHeight;

      _oglRendering.MouseMoveHandler(position, mouseEventArgs.LeftButton == MouseButtonState.Pressed,
        mouseEventArgs.MiddleButton == MouseButtonState.Pressed, mouseEventArgs.RightButton == MouseButtonState.Pressed);
    }

    private void OnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      Point position = mouseButtonEventArgs.GetPosition(this);

      position.X /= ActualWidth;
      position.Y /= ActualHeight;

      _oglRendering.MouseUpHandler(position, mouseButtonEventArgs.LeftButton == MouseButtonState.Pressed,
        mouseButtonEventArgs.MiddleButton == MouseButtonState.Pressed, mouseButtonEventArgs.RightButton == MouseButtonState.Pressed);
    }

    private void OnMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      // Taking focus on a click lets the following Shift and Ctrl presses reach the preview key
      // handlers.
      Focus();
      Point position = mouseButtonEventArgs.GetPosition(this);

      position.X /= ActualWidth;
      position.Y /= ActualHeight;

      _oglRendering.MouseDownHandler(position, mouseButtonEventArgs.LeftButton == MouseButtonState.Pressed,
        mouseButtonEventArgs.MiddleButton == MouseButtonState.Pressed, mouseButtonEventArgs.RightButton == MouseButtonState.Pressed);
    }

    private void OnKeyUpHandler(object sender, KeyEventArgs keyEventArgs)
    {
      // Only the left Shift and left Ctrl keys are tracked; the right-hand keys do not change the
      // modifiers.
      if (keyEventArgs.Key == Key.LeftShift)
      {
        _oglRendering.SetShiftModifier(false);
      }

      if (keyEventArgs.Key == Key.LeftCtrl)
      {
        _oglRendering.SetControlModifier(false);
      }

    }

    private void OnKeyDownHandler(object sender, KeyEventArgs keyEventArgs)
    {
      if (keyEventArgs.Key == Key.LeftShift)
      {
        _oglRendering.SetShiftModifier(true);
      }

      if (keyEventArgs.Key == Key.LeftCtrl)
      {
        _oglRendering.SetControlModifier(true);
      }
    }

    private void OglRenderingOnCameraViewportChangedEvent(object sender, EventArgs eventArgs)
    {
      // Setting Custom does not move the camera, because the switch has no case for it. Writing
      // Scale back is then ignored by OnScaleChanged, because the float values are equal.
      CurrentCameraViewportType = CameraViewportType.Custom;
      Scale = _oglRendering.CameraSphereScale;
    }
  }
}
