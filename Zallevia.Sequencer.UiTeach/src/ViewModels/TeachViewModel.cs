/*
 * Turns panel button presses into jog, step (inch), homing and drive-to-position requests for the
 * X, Y and Z axes of a PLC, and keeps the position readouts and busy flags current from PLC
 * events. The six axis-move commands and the take-position command first pass an enable check and
 * a homing check, offering Yes/No dialogs, and a command issues its request only when both checks
 * already hold. Press commands start motion in the selected mode, and one shared release handler
 * stops it according to that same mode. Taught points are written to and read from the jog
 * position service, whose CanGetSetPosition flag enables both position commands. The step size is
 * typed as text, validated, and its errors are reported through INotifyDataErrorInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Media3D;
using Zallevia.CustomWindow;
using Zallevia.DialogService;
using Zallevia.Sequencer.PlcCommunication.Communication;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Sequencer.UiPositionTable.Services;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;

namespace Zallevia.Sequencer.UiTeach.ViewModels
{
    /// <summary>
    /// Binding source for the panel; its INotifyDataErrorInfo errors are kept per property name and
    /// come only from ValidateDoubleValue.
    /// </summary>
    public class TeachViewModel : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Mode chosen in the UI. Every press and release handler reads it to choose between step
        /// motion and continuous motion, and IsStepFieldVisible reads it too.
        /// </summary>
        private OperationMode _selectedOperationMode;
        /// <summary>
        /// Validation messages per property name. ValidateDoubleValue uses its caller's name as the
        /// key, so errors from the step setter are stored under "InchStepValue".
        /// </summary>
        private Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();
        private readonly ZalleviaDialogService _zalleviaDialogService;
        private IEventAggregator _eventAggregator;
        private readonly IPlcCommunicationService _plcCommService;
        private readonly IJogPositionService _jogPositionService;

        private OperationMode _activeOperationMode;
        /// <summary>
        /// Text shown in the step field. It holds the text as typed when that text is accepted, and
        /// is reset to the last accepted number when the text is rejected.
        /// </summary>
        private string _inchStepValueString;
        /// <summary>
        /// Last accepted step size passed to Inch. It becomes 10 when the constructor assigns "10"
        /// through the InchStepValue setter.
        /// </summary>
        private double _inchStepValue;
        private double _velocityValue;
        private double _accelerationValue;
        private double _decelerationValue;
        /// <summary>
        /// Combined with the PLC inching flag in IsBusy and IsAdjustingPosition.
        /// PlcStateDataChangedEvent clears it whenever the PLC reports that it is no longer
        /// inching.
        /// </summary>
        private bool _adjustPostionRequested;
        private string _currentPositionX;
        private string _currentPositionY;
        private string _currentPositionZ;

        /// <summary>
        /// Mirror of the PLC's sequencer write access flag. Only PLC data-change events update it.
        /// </summary>
        private bool _controlWriteAccess;

        /// <summary>
        /// Display labels built by OperationModesList in enum order.
        /// </summary>
        public ObservableCollection<string> OperationModes { get; set; }

        public int SelectedOperationMode
        {
            get { return (int)_selectedOperationMode; }
            set
            {
                // Casts the bound integer directly to OperationMode. It then notifies
                // IsStepFieldVisible, because that property is derived from the same field and
                // SetProperty only announces SelectedOperationMode.
                SetProperty(ref _selectedOperationMode, (OperationMode)value);
                OnPropertyChanged("IsStepFieldVisible");
            }
        }

        /// <summary>
        /// Press commands. Each one starts a step or continuous move on one axis in one direction,
        /// after the enable and homing checks.
        /// </summary>
        public DelegateCommand JogXUpCommand { get; set; }
        public DelegateCommand JogXDownCommand { get; set; }
        public DelegateCommand JogYUpCommand { get; set; }
        public DelegateCommand JogYDownCommand { get; set; }
        public DelegateCommand JogZUpCommand { get; set; }
        public DelegateCommand JogZDownCommand { get; set; }

        /// <summary>
        /// Release commands. All six share one handler that stops motion according to the selected
        /// mode and does not look at the axis.
        /// </summary>
        public DelegateCommand JogXUpEndCommand { get; set; }
        public DelegateCommand JogXDownEndCommand { get; set; }
        public DelegateCommand JogYUpEndCommand { get; set; }
        public DelegateCommand JogYDownEndCommand { get; set; }
        public DelegateCommand JogZUpEndCommand { get; set; }
        public DelegateCommand JogZDownEndCommand { get; set; }

        /// <summary>
        /// Both commands are executable only while the jog position service reports
        /// CanGetSetPosition.
        /// </summary>
        public DelegateCommand SetPositionCommand { get; set; }
        public DelegateCommand TakePositonCommand { get; set; }

        public DelegateCommand HomeCommand { get; set; }


        /// <summary>
        /// Indicates whether no program is selected. Currently always false.
        /// </summary>
        public bool NoProgramSelected
        {
            get
            {
                return false;
            }
        }

        public bool Connected
        {
            get
            {
                return _plcCommService.ConnectionState == ConnectionState.Connected;
            }
        }

        /// <summary>
        /// Checks if the command execution of the plc is enabled.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                // Because of operator precedence, the three activity conditions are grouped first.
                // The result is (adjust-inching, homing or running a program) and also connected,
                // so homing while disconnected yields false.
                return (_plcCommService.PlcState.IsInching && _adjustPostionRequested ||
                                          _plcCommService.PlcState.IsHoming ||
                                          _plcCommService.PlcState.IsRunningProgram) &&
                       _plcCommService.ConnectionState == ConnectionState.Connected;
            }
        }

        public bool IsAdjustingPosition
        {
            get
            {
                // PLC inching alone is not enough; the view model's own request flag must also be
                // set.
                return _plcCommService.PlcState.IsInching && _adjustPostionRequested;
            }
        }

        public bool IsHoming
        {
            get { return _plcCommService.PlcState.IsHoming; }
        }

        public bool IsRunningProgram
        {
            get { return _plcCommService.PlcState.IsRunningProgram; }
        }

        public bool IsStepFieldVisible
        {
            // Only step mode uses a step size, so the field is shown for ModeInch alone.
            get { return _selectedOperationMode == OperationMode.ModeInch; }
        }

        public string InchStepValue
        {
            get
            {
                return _inchStepValueString;
            }
            set
            {
                // The raw text is stored before validation. An accepted entry therefore stays in
                // the field exactly as typed.
                _inchStepValueString = value;
                float newValue;
                // ValidateDoubleValue is called from this setter, so its caller-name key is
                // "InchStepValue".
                if (ValidateDoubleValue(value, out newValue))
                {
                    // An equal number returns here without notification. For example, typing "10."
                    // while the step is 10 is parsed as "10.0", and "10." stays in the field.
                    if (_inchStepValue.Equals(newValue))
                    {
                        return;
                    }

                    _inchStepValue = newValue;
                    OnPropertyChanged("InchStepValue");
                }
                else
                {
                    // Re-validating the last accepted value repeats the error-list reset for this
                    // property. Its result and its out value are not used.
                    ValidateDoubleValue(_inchStepValue.ToString(), out newValue);
                    // Rejected text is replaced by the last accepted number. For example, typing
                    // "1.2.3" while the step is 10 puts "10" back in the field.
                    _inchStepValueString = _inchStepValue.ToString(CultureInfo.CreateSpecificCulture("en-EN"));
                    OnPropertyChanged("InchStepValue");
                }
            }
        }

        /// <summary>
        /// Velocity, acceleration and deceleration are passed unchanged to every Inch, Jog and
        /// DriveToPosition call. The constructor sets all three to 10.
        /// </summary>
        public double VelocityValue
        {
            get { return _velocityValue; }
            set { SetProperty(ref _velocityValue, value); }
        }

        public double AccelerationValue
        {
            get { return _accelerationValue; }
            set { SetProperty(ref _accelerationValue, value); }
        }

        public double DecelerationValue
        {
            get { return _decelerationValue; }
            set { SetProperty(ref _decelerationValue, value); }
        }


        /// <summary>
        /// Axis readouts as text: a fixed-decimal number with a point separator, or "-" while the
        /// PLC is not connected.
        /// </summary>
        public string CurrentPositionX
        {
            get { return _currentPositionX; }
            set { SetProperty(ref _currentPositionX, value); }
        }

        public string CurrentPositionY
        {
            get { return _currentPositionY; }
            set { SetProperty(ref _currentPositionY, value); }
        }

        public string CurrentPositionZ
        {
            get { return _currentPositionZ; }
            set { SetProperty(ref _currentPositionZ, value); }
        }

        public TeachViewModel(IEventAggregator eventAggregator, IPlcCommunicationService plcCommunicationService, IJogPositionService jogPositionService)
        {
            _eventAggregator = eventAggregator;
            _jogPositionService = jogPositionService;
            _plcCommService = plcCommunicationService;
            // After construction, these two subscriptions are the only sources that refresh the
            // readouts, the busy flags and the write-access mirror.
            _plcCommService.PlcState.DataChangedEvent += PlcStateDataChangedEvent;
            _plcCommService.ConnectionStateChanged += ConnectionStateOnConnectionStateChanged;

            OperationModes = new ObservableCollection<string>();
            SetupOperationModes();
            _velocityValue = 10;
            _accelerationValue = 10;
            _decelerationValue = 10;
            // Assigned through the InchStepValue setter, so the default step is parsed, stored in
            // _inchStepValue and validated in the same way as typed input.
            InchStepValue = "10";
            _adjustPostionRequested = false;

            _eventAggregator = eventAggregator;
            _jogPositionService = jogPositionService;
            // When the service's CanGetSetPosition flag flips, this handler makes both position
            // commands re-query it.
            _jogPositionService.CanGetSetPositionChanged += JogPositionServiceOnCanGetSetPositionChanged;

            _activeOperationMode = OperationMode.ModeJog;

            JogXUpCommand = new DelegateCommand(UpdateJogXUpCommandExecute);
            JogXDownCommand = new DelegateCommand(UpdateJogXDownCommandExecute);
            JogYUpCommand = new DelegateCommand(UpdateJogYUpCommandExecute);
            JogYDownCommand = new DelegateCommand(UpdateJogYDownCommandExecute);
            JogZUpCommand = new DelegateCommand(UpdateJogZUpCommandExecute);
            JogZDownCommand = new DelegateCommand(UpdateJogZDownCommandExecute);

            JogXUpEndCommand = new DelegateCommand(UpdateJogEndCommandExecute);
            JogXDownEndCommand = new DelegateCommand(UpdateJogEndCommandExecute);
            JogYUpEndCommand = new DelegateCommand(UpdateJogEndCommandExecute);
            JogYDownEndCommand = new DelegateCommand(UpdateJogEndCommandExecute);
            JogZUpEndCommand = new DelegateCommand(UpdateJogEndCommandExecute);
            JogZDownEndCommand = new DelegateCommand(UpdateJogEndCommandExecute);

            HomeCommand = new DelegateCommand(HomeCommandExecute);

            // The CanExecute delegates are what RaiseCanExecuteChanged causes the bound buttons to
            // re-evaluate.
            SetPositionCommand = new DelegateCommand(SetPositionCommandExecute, SetPositionCommandCanExecute);
            TakePositonCommand = new DelegateCommand(TakePositionCommandExecute, TakePositionCommandCanExecute);

            // Initial readouts use one decimal, so 12.3456 gives "12.3". Replace turns a comma
            // decimal separator from the current culture into a point. Later updates from events
            // use three decimals.
            CurrentPositionX = _plcCommService.ConnectionState == ConnectionState.Connected
                   ? _plcCommService.PlcState.PositionX.ToString("0.0").Replace(",", ".")
                   : "-";
            CurrentPositionY = _plcCommService.ConnectionState == ConnectionState.Connected
                ? _plcCommService.PlcState.PositionY.ToString("0.0").Replace(",", ".")
                : "-";
            CurrentPositionZ = _plcCommService.ConnectionState == ConnectionState.Connected
                ? _plcCommService.PlcState.PositionZ.ToString("0.0").Replace(",", ".")
                : "-";

            // Set the dialog owner in to the MainWindow
            var mainWindow = Application.Current.MainWindow as ZalleviaMainWindow;
            // Dialogs opened by the helper methods below are registered against the main window.
            // The as cast yields null if that window is not a ZalleviaMainWindow.
            _zalleviaDialogService = new ZalleviaDialogService();
            _zalleviaDialogService.RegisterPotentialOwner(mainWindow);
        }

          /// <summary>
          /// Uses the same enable and homing gate as the jog commands. Only when the PLC is already
          /// enabled and homed does it read the active point from the position service. It then
          /// drives all three axes there with the current velocity, acceleration and deceleration.
          /// </summary>
          private async void TakePositionCommandExecute()
        {
            if (_plcCommService.PlcState.IsEnabled == false)
            {
                // Agreeing to enable does not move anything in this call. At most the homing
                // prompt follows, and the command must be issued again.
                var enableResult = await ShowEnableConfirmDialog();
                if (enableResult && _plcCommService.PlcState.Homed == false)
                {
                    ShowHomingDialog();
                }
            }
            else if (_plcCommService.PlcState.Homed == false)
            {
                ShowHomingDialog();
            }
            else
            {
                // A false return leaves the axes where they are and shows no message.
                if (_jogPositionService.GetCurrentActivePostion(out Point3D position))
                {
                    _plcCommService.DriveToPosition(position.X, position.Y, position.Z, VelocityValue, AccelerationValue, DecelerationValue);

                }
            }
        }

        private bool TakePositionCommandCanExecute()
        {
            return _jogPositionService.CanGetSetPosition;
        }

        /// <summary>
        /// The state argument is ignored, because both CanExecute methods read CanGetSetPosition
        /// themselves.
        /// </summary>
        private void JogPositionServiceOnCanGetSetPositionChanged(object sender, bool state)
        {
            SetPositionCommand.RaiseCanExecuteChanged();
            TakePositonCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Stores the current postion if the CanSetPostionflag is true
        /// </summary>
        private void SetPositionCommandExecute()
        {
            // Each coordinate is rounded to three decimals before it is stored, so 12.34567
            // becomes 12.346. No enable or homing check is made here.
            _jogPositionService.SetCurrentActivePostion(new Point3D(
                Math.Round(_plcCommService.PlcState.PositionX, 3),
                Math.Round(_plcCommService.PlcState.PositionY, 3),
                Math.Round(_plcCommService.PlcState.PositionZ, 3)));

        }

        private bool SetPositionCommandCanExecute()
        {
            return _jogPositionService.CanGetSetPosition;
        }


        /// <summary>
        /// Key down event when axis up command is pressed.
        /// </summary>
        private async void UpdateJogXUpCommandExecute()
        {
            // The gate runs in order: enable prompt, then homing prompt, then motion. A press that
            // triggers either prompt sends no move, so the operator presses again once the PLC is
            // enabled and homed.
            if (_plcCommService.PlcState.IsEnabled == false)
            {
                var enableResult = await ShowEnableConfirmDialog();
                if (enableResult && _plcCommService.PlcState.Homed == false)
                {
                    ShowHomingDialog();
                }
            }
            else if (_plcCommService.PlcState.Homed == false)
            {
                ShowHomingDialog();
            }
            else
            {
                // Step mode moves a fixed _inchStepValue distance, and jog mode moves until the
                // matching end command. Any other mode value sends nothing. The last argument,
                // true, selects the up direction.
                switch (_selectedOperationMode)
                {
                    case OperationMode.ModeInch:
                        {
                            _plcCommService.Inch(PlcAxis.X,
                            _inchStepValue, VelocityValue, AccelerationValue, DecelerationValue, true);
                        }
                        break;
                    case OperationMode.ModeJog:
                        {
                            _plcCommService.Jog(PlcAxis.X,
                            VelocityValue, AccelerationValue, DecelerationValue, true);
                        }
                        break;
                }
            }
            
        }

        /// <summary>
        /// Key down event when axis down command is pressed.
        /// </summary>
        private async void UpdateJogXDownCommandExecute()
        {
            if (_plcCommService.PlcState.IsEnabled == false)
            {
                var enableResult = await ShowEnableConfirmDialog();
                if (enableResult && _plcCommService.PlcState.Homed == false)
                {
                    ShowHomingDialog();
                }
            }
            else if (_plcCommService.PlcState.Homed == false)
            {
                ShowHomingDialog();
            }
            else
            {
                // Same dispatch as the X up handler, with the direction flag false.
                switch (_selectedOperationMode)
                {
                    case OperationMode.ModeInch:
                        {
                            _plcCommService.Inch(PlcAxis.X,
                            _inchStepValue, VelocityValue, AccelerationValue, DecelerationValue, false);
                        }
                        break;
                    case OperationMode.ModeJog:
                        {
                            _plcCommService.Jog(PlcAxis.X,
                            VelocityValue, AccelerationValue, DecelerationValue, false);
                        }
                        break;
                }
            }
                
        }

        /// <summary>
        /// Key down event when axis up command is pressed.
        /// </summary>
        private async void UpdateJogYUpCommandExecute()
        {
            if (_plcCommService.PlcState.IsEnabled == false)
            {
                var enableResult = await ShowEnableConfirmDialog();
                if (enableResult && _plcCommService.PlcState.Homed == false)
                {
                    ShowHomingDialog();
                }
            }
            else if (_plcCommService.PlcState.Homed == false)
            {
                ShowHomingDialog();
            }
            else
            {
                // Y axis counterpart of the X handlers; the direction flag is true for up.
                switch (_selectedOperationMode)
                {
                    case OperationMode.ModeInch:
                        {
                            _plcCommService.Inch(PlcAxis.Y,
                            _inchStepValue, VelocityValue, AccelerationValue, DecelerationValue, true);
                        }
                        break;
                    case OperationMode.ModeJog:
                        {
                            _plcCommService.Jog(PlcAxis.Y,
                            VelocityValue, AccelerationValue, DecelerationValue, true);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Key down event when axis down command is pressed.
        /// </summary>
        private async void UpdateJogYDownCommandExecute()
        {
            if (_plcCommService.PlcState.IsEnabled == false)
            {
                var enableResult = await ShowEnableConfirmDialog();
                if (enableResult && _plcCommService.PlcState.Homed == false)
                {
                    ShowHomingDialog();
                }
            }
            else if (_plcCommService.PlcState.Homed == false)
            {
                ShowHomingDialog();
            }
            else
            {
                // The direction flag false selects down on the Y axis.
                switch (_selectedOperationMode)
                {
                    case OperationMode.ModeInch:
                        {
                            _plcCommService.Inch(PlcAxis.Y,
                            _inchStepValue, VelocityValue, AccelerationValue, DecelerationValue, false);
                        }
                        break;
                    case OperationMode.ModeJog:
                        {
                            _plcCommService.Jog(PlcAxis.Y,
                            VelocityValue, AccelerationValue, DecelerationValue, false);
                        }
                        break;
                }
            }
                
        }

        /// <summary>
        /// Key down event when axis up command is pressed.
        /// </summary>
        private async void UpdateJogZUpCommandExecute()
        {
            if (_plcCommService.PlcState.IsEnabled == false)
            {
                var enableResult = await ShowEnableConfirmDialog();
                if (enableResult && _plcCommService.PlcState.Homed == false)
                {
                    ShowHomingDialog();
                }
            }
            else if (_plcCommService.PlcState.Homed == false)
            {
                ShowHomingDialog();
            }
            else
            {
                // Z axis up, with the same mode dispatch as X.
                switch (_selectedOperationMode)
                {
                    case OperationMode.ModeInch:
                        {
                            _plcCommService.Inch(PlcAxis.Z,
                            _inchStepValue, VelocityValue, AccelerationValue, DecelerationValue, true);
                        }
                        break;
                    case OperationMode.ModeJog:
                        {
                            _plcCommService.Jog(PlcAxis.Z,
                            VelocityValue, AccelerationValue, DecelerationValue, true);
                        }
                        break;
                }
            }
                
        }

        /// <summary>
        /// Key down event when axis down command is pressed.
        /// </summary>
        private async void UpdateJogZDownCommandExecute()
        {
            if (_plcCommService.PlcState.IsEnabled == false)
            {
                var enableResult = await ShowEnableConfirmDialog();
                if (enableResult && _plcCommService.PlcState.Homed == false)
                {
                    ShowHomingDialog();
                }
            }
            else if (_plcCommService.PlcState.Homed == false)
            {
                ShowHomingDialog();
            }
            else
            {
                // Z axis down; the direction flag is false.
                switch (_selectedOperationMode)
                {
                    case OperationMode.ModeInch:
                        {
                            _plcCommService.Inch(PlcAxis.Z,
                            _inchStepValue, VelocityValue, AccelerationValue, DecelerationValue, false);
                        }
                        break;
                    case OperationMode.ModeJog:
                        {
                            _plcCommService.Jog(PlcAxis.Z,
                            VelocityValue, AccelerationValue, DecelerationValue, false);
                        }
                        break;
                }
            }
              
        }

        /// <summary>
        /// Key up event when jog command is performed.
        /// End jog when UpdateJogEndCommand is executed.
        /// </summary>
        private void UpdateJogEndCommandExecute()
        {
            // The mode is read at release time, so the stop call matches the mode selected when
            // the button is released. Other mode values send no stop.
            switch (_selectedOperationMode)
            {
                case OperationMode.ModeInch:
                    {
                        _plcCommService.AbortInch();
                    }
                    break;
                case OperationMode.ModeJog:
                    {
                        _plcCommService.EndJog();
                    }
                    break;
            }
        }

        /// <summary>
        /// ExecuteCommand of the HomeCommand.
        /// Starting the homing process.
        /// </summary>
        private void HomeCommandExecute()
        {
            // Starts homing directly, without the enable check the motion commands use.
            _plcCommService.StartHoming();
        }
        
        /// <summary>
        /// Reports true only while the PLC link state is Connected.
        /// </summary>
        private bool UpdateJogCommandCanExecute()
        {
            return _plcCommService.ConnectionState == ConnectionState.Connected;
        }

        private void ConnectionStateOnConnectionStateChanged(object sender, ConnectionState connectionState)
        {
            // Notifies the connection-dependent flags first, then rewrites all three readouts with
            // three decimals or "-". A reconnect therefore shows current values without waiting
            // for a position event.
            UpdateEnabledStates();
            CurrentPositionX = _plcCommService.ConnectionState == ConnectionState.Connected
                ? _plcCommService.PlcState.PositionX.ToString("0.000").Replace(",", ".")
                : "-";
            CurrentPositionY = _plcCommService.ConnectionState == ConnectionState.Connected
                ? _plcCommService.PlcState.PositionY.ToString("0.000").Replace(",", ".")
                : "-";
            CurrentPositionZ = _plcCommService.ConnectionState == ConnectionState.Connected
                ? _plcCommService.PlcState.PositionZ.ToString("0.000").Replace(",", ".")
                : "-";
        }

        /// <summary>
        /// Declared async void, so callers continue at once. Homing starts later, and only if the
        /// user answers Yes.
        /// </summary>
        private async void ShowHomingDialog()
        {
            Console.WriteLine("Open dialog.");
            var result = await _zalleviaDialogService.ShowMessageDialogAsync(
                "This plc is not homed yet. Do you want to execute the homing now?", "Not homed",
                DialogButton.YesNo, DialogIcon.Question);
            
            if (result == DialogResult.Yes)
            {
                _plcCommService.StartHoming();
            }
        }

        /// <summary>
        /// Awaited by callers. Yes sends the enable request and returns true; any other answer
        /// returns false without contacting the PLC.
        /// </summary>
        private async Task<bool> ShowEnableConfirmDialog()
        {
            Console.WriteLine("Open dialog.");
            var result = await _zalleviaDialogService.ShowMessageDialogAsync(
                "Do you want to enable the plc control now?", "Not enabled",
                DialogButton.YesNo, DialogIcon.Question);

            if (result == DialogResult.Yes)
            {
                _plcCommService.SetPlcEnabled(true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only for Yes. The message names both modes through GetOpModeString, and
        /// nothing is sent to the PLC here.
        /// </summary>
        private async Task<bool> ShowChangeModeDialog(OpMode oldOPMode, OpMode newOpMode)
        {
            Console.WriteLine("Open dialog.");
            var result = await _zalleviaDialogService.ShowMessageDialogAsync(
                $"The current mode {GetOpModeString(oldOPMode)} will be changed to {GetOpModeString(newOpMode)}. Do you want to continue", "Changing operation mode",
                DialogButton.YesNo, DialogIcon.Question);

            if (result == DialogResult.Yes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Display name for each OpMode; unlisted values fall back to "Unknown". The Step and Jog
        /// labels match those in OperationModesList.
        /// </summary>
        string GetOpModeString(OpMode opMode)
        {
            switch (opMode)
            { 
                case OpMode.ModeAdjustPosition: 
                    return "Point to Point";
                case OpMode.ModeConfig:
                    return "Commissioning"; 
                case OpMode.ModeHome:
                    return "Homing";
                case OpMode.ModeInch:
                    return "Step";
                case OpMode.ModeJog:
                    return "Jog";
                case OpMode.ModeRunCnc:
                    return "Run CNC";
                case OpMode.ModeRunCncFile:
                    return "Run CNC from File";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Raises notifications for flags whose getters read live PLC state and keep no stored
        /// value that SetProperty could compare.
        /// </summary>
        private void UpdateEnabledStates()
        {
            OnPropertyChanged("Connected");
            OnPropertyChanged("IsBusy");
            OnPropertyChanged("IsAdjustingPosition");
            OnPropertyChanged("IsHoming");
        }

        /// <summary>
        /// Each change type refreshes only what depends on it. A position change rewrites one
        /// readout with three decimals, so 5.5 shows as "5.500". Change types not listed here are
        /// ignored.
        /// </summary>
        private void PlcStateDataChangedEvent(object sender, PlcState.DataChangeType dataChangeType)
        {

            if (dataChangeType == PlcState.DataChangeType.PropertyPositionX)
            {
                CurrentPositionX = _plcCommService.PlcState.PositionX.ToString("0.000").Replace(",", ".");
            }
            else if (dataChangeType == PlcState.DataChangeType.PropertyPositionY)
            {
                CurrentPositionY = _plcCommService.PlcState.PositionY.ToString("0.000").Replace(",", ".");
            }
            else if (dataChangeType == PlcState.DataChangeType.PropertyPositionZ)
            {
                CurrentPositionZ = _plcCommService.PlcState.PositionZ.ToString("0.000").Replace(",", ".");
            }
            else if (dataChangeType == PlcState.DataChangeType.PropertySequencerWriteAccess)
            {
                ControlWriteAccess = _plcCommService.PlcState.SequencerWriteAccess;
            }
            else if (dataChangeType == PlcState.DataChangeType.PropertyIsHoming ||
                     dataChangeType == PlcState.DataChangeType.PropertyEnabled ||
                     dataChangeType == PlcState.DataChangeType.PropertyHomed ||
                     dataChangeType == PlcState.DataChangeType.PropertyIsInching)
            {
                // Once the PLC stops inching, the adjust request is cleared, so IsBusy and
                // IsAdjustingPosition fall back to reflecting homing and program state.
                if (_plcCommService.PlcState.IsInching == false)
                {
                    _adjustPostionRequested = false;
                }
                OnPropertyChanged("IsBusy");
                OnPropertyChanged("IsAdjustingPosition");
                OnPropertyChanged("IsHoming");
                OnPropertyChanged("IsRunningProgram");
            }
        }

        private void SetupOperationModes()
        {
            // Clear followed by Prism's AddRange rebuilds the bound collection in place instead of
            // replacing it.
            OperationModes.Clear();
            OperationModes.AddRange(OperationModesList());
        }

        private void PlcStateChangedEventHandler(object sender, PlcState.DataChangeType changeType)
        {

        }

        /// <summary>
        /// Walks the OperationMode values in enum order and adds a label only for ModeInch and
        /// ModeJog. Any other member gets no entry.
        /// </summary>
        private List<string> OperationModesList()
        {
            var returnValue = new List<string>();
            foreach (OperationMode value in Enum.GetValues(typeof(OperationMode)))
            {
                switch (value)
                {
                    case OperationMode.ModeInch:
                        returnValue.Add("Step");
                        break;
                    case OperationMode.ModeJog:
                        returnValue.Add("Jog");
                        break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Helper method that converts the UI operation mode value in the WOS operation mode.
        /// </summary>
        /// <param name="operationMode">The current selected operation mode in the TeachToolView.</param>
        /// <returns>The converted operation mode for the communication with the plc.Returns the operation mode 'Jog' as default.</returns>
        private OpMode UiOperationModeToOpMode(OperationMode operationMode)
        {
            switch (operationMode)
            {
                case OperationMode.ModeInch:
                    return OpMode.ModeInch;
                case OperationMode.ModeJog:
                    return OpMode.ModeJog;
                default:
                    return OpMode.ModeJog;
            }
        }

        /// <summary>
        /// Returns the live list stored in _errors for the name, or null when no list has been
        /// stored.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            _errors.TryGetValue(propertyName, out var errors);
            return errors;
        }

        public bool HasErrors
        {
            // True when any stored list has at least one message. Empty lists left by a successful
            // validation do not count.
            get { return _errors.Values.FirstOrDefault(l => l.Count > 0) != null; }
        }

        /// <summary>
        /// Value can be changed from Robot - not to HMI. Writing on the Boolean Control var on Robot is disabled.
        /// </summary>
        public bool ControlWriteAccess
        {
            get
            {
                return _controlWriteAccess;
            }
            // With a private setter, bindings can read the value but only PlcStateDataChangedEvent
            // changes it.
            private set
            {
                SetProperty(ref _controlWriteAccess, value);
            }
        }
        
        /// <summary>
        /// Parses with the en-EN culture and NumberStyles.Float and tracks errors under the
        /// caller's property name. It returns true for accepted input and false for rejected text,
        /// and the out value is 0 when rejection happens before parsing.
        /// </summary>
        private bool ValidateDoubleValue(string newValueString, out float newValue, [CallerMemberName] string callerMemberName = "")
        {
            // Reuses and empties the caller's existing list, or starts a new list that is stored
            // only after a successful parse.
            if (!_errors.TryGetValue(callerMemberName, out var errors))
            {
                errors = new List<string>();
            }
            else
            {
                errors.Clear();
            }

            // Null or empty text is accepted as 0 and returns true before any parsing. Clearing
            // the field therefore sets the step to 0.
            if (string.IsNullOrEmpty(newValueString))
            {
                errors.Add("Empty Input.");
                newValue = 0;
                return true;
            }

            bool result;
            // More than one point is rejected outright; "1.2.3" splits into three parts and
            // returns false.
            var newValueArray = newValueString.Split('.');
            if (newValueArray.Length > 2)
            {
                newValueString = newValueArray[0] + "." + newValueArray[1];
                newValue = 0;
                return false;
            }

            // A trailing point is completed with a zero so that a number still being typed can
            // parse. For example, "12." is parsed as "12.0".
            if (newValueString.EndsWith("."))
            {
                result = float.TryParse(
                    newValueString + "0",
                    NumberStyles.Float,
                    CultureInfo.CreateSpecificCulture("en-EN"),
                    out newValue);
            }
            else
            {
                result =
                    float.TryParse(newValueString, NumberStyles.Float, CultureInfo.CreateSpecificCulture("en-EN"),
                        out newValue);
            }

            // A parse failure returns false without storing the list or raising ErrorsChanged.
            if (!result)
            {
                Console.WriteLine("parse error");
                return false;
            }

            // Storing the list under the caller's name lets GetErrors and HasErrors see the
            // outcome.
            _errors[callerMemberName] = errors;

            if (errors.Count > 0)
            {
                RaiseErrorsChanged(callerMemberName);
                return false;
            }

            // ErrorsChanged is raised so that bound views re-query GetErrors for this property.
            RaiseErrorsChanged(callerMemberName);

            return true;
        }

        #region INotifyDataErrorInfo members

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        public void RaiseErrorsChanged(string propertyName)
        {
            // The null-conditional invoke does nothing when there are no subscribers.
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
        #endregion
    }
}
