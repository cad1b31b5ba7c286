/*
 * Holds a snapshot of machine and sequencer status. Every property except StepCompletedEdge stores
 * a new value and then raises DataChangedEvent with the DataChangeType member naming that
 * property. A setter whose value equals the stored one returns early, so handlers hear only real
 * changes and an unchanged value written again stays silent. Handlers run synchronously inside the
 * setter after the field is updated, so reading the property from a handler gives the new value.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    using System;

    public class PlcState
    {
        /// <summary>
        /// Starts at 0, which is not an OpMode member, so assigning any named mode to a fresh
        /// instance raises PropertyCurrentOpMode.
        /// </summary>
        private OpMode _currentOpMode;
        private bool _enabled;
        private bool _isEnabled;
        /// <summary>
        /// Status flags start false; assigning false to a fresh instance raises nothing, so
        /// handlers never learn the initial state through the event.
        /// </summary>
        private bool _isMoving;
        private bool _resetting;
        private bool _pathCorrectionActive;
        private bool _haltActive;
        private bool _aborted;
        private bool _homed;
        private bool _readyToEnable;
        private bool _error;
        private bool _motionComplete;
        private bool _stepCompleted;
        private bool _isBusy;
        private bool _configComplete;

        /// <summary>
        /// Sequencer related status fields
        /// </summary>
        private bool _sequencerReady;
        /// <summary>
        /// The explicit false equals the bool default, so this initializer does not change when the
        /// first SequencerBusy event fires.
        /// </summary>
        private bool _sequencerBusy = false;
        private bool _sequencerError;
        private bool _sequencerDone;
        /// <summary>
        /// Program and step numbers start at 0; assigning 0 before any other value raises no event.
        /// </summary>
        private int _sequencerCurrentProgramNumber;
        private int _sequencerCurrentStepNumber;
        private bool _sequencerWriteAccess;

        /// <summary>
        /// Starts at 0, outside the Axis members 1 to 9, so the first named axis assigned raises
        /// PropertyCurrentAxis.
        /// </summary>
        private Axis _currentAxis;
        private bool _isHoming;
        private bool _isInching;
        private bool _isJogging;
        private bool _isAdjustingPosition;
        private bool _isRunningCnc;
        private bool _cncRunActive;
        private bool _isRunningProgram;
        private bool _programRunActive;
        /// <summary>
        /// Position and motion values start at 0.0, and their setters compare doubles with exact
        /// equality.
        /// </summary>
        private double _positionX;
        private double _positionY;
        private double _positionZ;
        private double _positionU;
        private double _positionV;
        private double _positionW;
        private double _positionA;
        private double _positionB;
        private double _positionC;
        private double _velocity;
        private double _acceleration;
        private double _deceleration;
        private double _inchStep;


        /// <summary>
        /// Names which property changed. There is one member per property, except that Enabled and
        /// IsEnabled share PropertyEnabled, IsBusy maps to PropertyBusy, and StepCompletedEdge has
        /// no member. Values are implicit from 0 in declaration order, so inserting a member
        /// renumbers every later one.
        /// </summary>
        public enum DataChangeType
        {
            PropertyEnabled,
            PropertyIsMoving,
            PropertyResetting,
            PropertyPathCorrectionActive,
            PropertyHaltActive,
            PropertyAborted,
            PropertyHomed,
            PropertyBusy,
            PropertyReadyToEnable,
            PropertyError,
            PropertyMotionComplete,
            PropertyStepCompleted,
            PropertyConfigComplete,
            PropertyCurrentOpMode,
            PropertyCurrentAxis,
            PropertyIsHoming,
            PropertyIsInching,
            PropertyIsAdjustingPosition,
            PropertyIsJogging,
            PropertyIsRunningProgram,
            PropertyProgramRunActive,
            PropertyCncRunActive,
            PropertyIsRunningCnc,
            PropertyPositionX,
            PropertyPositionY,
            PropertyPositionZ,
            PropertyPositionU,
            PropertyPositionV,
            PropertyPositionW,
            PropertyPositionA,
            PropertyPositionB,
            PropertyPositionC,
            PropertyVelocity,
            PropertyAcceleration,
            PropertyDeceleration,
            PropertyInchStep,
            PropertySequencerReady,
            PropertySequencerDone,
            PropertySequencerBusy,
            PropertySequencerError,
            PropertySequencerCurrentProgramNumber,
            PropertySequencerCurrentStepNumber,
            PropertySequencerWriteAccess,
        }

        /// <summary>
        /// A public delegate field rather than an event: handlers attach with +=, and a plain =
        /// assignment replaces every handler already attached. The sender passed is always this
        /// PlcState instance.
        /// </summary>
        public EventHandler<DataChangeType> DataChangedEvent;

        public OpMode CurrentOpMode
        {
            get { return _currentOpMode; }
            set
            {
                // Returning before the store keeps the event silent for unchanged values; for
                // example, setting ModeJog twice raises PropertyCurrentOpMode once.
                if (_currentOpMode == value)
                {
                    return;
                }
                _currentOpMode = value;
                // The ?. operator reads the delegate once, so a handler list that is emptied
                // concurrently cannot cause a null reference. An exception thrown by a handler
                // reaches the setter's caller after the new value is already stored.
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyCurrentOpMode);
            }
        }

        /// <summary>
        /// IsEnabled shares this event member, so a PropertyEnabled handler must read both flags to
        /// tell which one changed.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyEnabled);
            }
        }

        /// <summary>
        /// The enabled flag the PLC reports. Raises PropertyEnabled like the request flag Enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            // Outside this assembly the flag is read-only; every other setter in the class is
            // public.
            internal set
            {
                if (_isEnabled == value)
                {
                    return;
                }
                _isEnabled = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyEnabled);
            }
        }

        /// <summary>
        /// Bool flags raise once per transition: false to true raises PropertyIsMoving, true to
        /// true raises nothing, and true to false raises it again.
        /// </summary>
        public bool IsMoving
        {
            get { return _isMoving; }
            set
            {
                if (_isMoving == value)
                {
                    return;
                }
                _isMoving = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyIsMoving);
            }
        }

        /// <summary>
        /// Raises PropertyBusy; the enum has no PropertyIsBusy member.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }
                _isBusy = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyBusy);
            }
        }

        /// <summary>
        /// Any int is accepted, zero and negatives included, with no range check. Starting from 0,
        /// the sequence 3, 3, 4 raises PropertySequencerCurrentProgramNumber twice, once for 3 and
        /// once for 4.
        /// </summary>
        public int SequencerCurrentProgramNumber
        {
            get { return _sequencerCurrentProgramNumber; }
            set {
                if(_sequencerCurrentProgramNumber == value)
                { return; }
                _sequencerCurrentProgramNumber = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertySequencerCurrentProgramNumber);

            }
        }

        /// <summary>
        /// Follows the same rule as the program number but raises its own member. Changing both
        /// produces two events, in the order the two setters are called.
        /// </summary>
        public int SequencerCurrentStepNumber
        {
            get { return _sequencerCurrentStepNumber; }
            set
            {
                if (_sequencerCurrentStepNumber == value)
                { return; }
                _sequencerCurrentStepNumber = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertySequencerCurrentStepNumber);

            }
        }

        /// <summary>
        /// Kept apart from the motion flags; a change raises only PropertySequencerWriteAccess and
        /// leaves every other value untouched.
        /// </summary>
        public bool SequencerWriteAccess
        {
            get { return _sequencerWriteAccess; }
            set
            {
                if (_sequencerWriteAccess == value)
                { return; }
                _sequencerWriteAccess = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertySequencerWriteAccess);
            }
        }

        /// <summary>
        /// Starts false, so writing true first raises PropertySequencerReady, while writing false
        /// first raises nothing.
        /// </summary>
        public bool SequencerReady
        {
            get { return _sequencerReady; }
            set
            {
                if (_sequencerReady == value)
                { return; }
                _sequencerReady = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertySequencerReady);
            }
        }

        /// <summary>
        /// Raises PropertySequencerBusy, not PropertyBusy, so handlers watching IsBusy never see
        /// changes to this flag.
        /// </summary>
        public bool SequencerBusy
        {
            get { return _sequencerBusy; }
            set
            {
                if (_sequencerBusy == value)
                { return; }
                _sequencerBusy = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertySequencerBusy);
            }
        }

        /// <summary>
        /// Independent of Error: setting one never changes or raises the other.
        /// </summary>
        public bool SequencerError
        {
            get { return _sequencerError; }
            set
            {
                if (_sequencerError == value)
                { return; }
                _sequencerError = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertySequencerError);
            }
        }

        /// <summary>
        /// Ready, busy, error and done are stored with no coupling, so the class accepts any
        /// combination, such as busy and done both true. Consistency is left to whoever assigns
        /// them.
        /// </summary>
        public bool SequencerDone
        {
            get { return _sequencerDone; }
            set
            {
                if (_sequencerDone == value)
                { return; }
                _sequencerDone = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertySequencerDone);
            }
        }

        /// <summary>
        /// A plain status flag: each change of level raises PropertyResetting, and nothing else
        /// changes with it.
        /// </summary>
        public bool Resetting
        {
            get { return _resetting; }
            set
            {
                if (_resetting == value)
                {
                    return;
                }
                _resetting = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyResetting);
            }
        }

        /// <summary>
        /// Raises PropertyPathCorrectionActive only when the stored value actually flips.
        /// </summary>
        public bool PathCorrectionActive
        {
            get { return _pathCorrectionActive; }
            set
            {
                if (_pathCorrectionActive == value)
                {
                    return;
                }
                _pathCorrectionActive = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyPathCorrectionActive);
            }
        }

        /// <summary>
        /// Independent of Aborted and IsMoving; setting it neither clears nor raises those.
        /// </summary>
        public bool HaltActive
        {
            get { return _haltActive; }
            set
            {
                if (_haltActive == value)
                {
                    return;
                }
                _haltActive = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyHaltActive);
            }
        }

        /// <summary>
        /// Raises PropertyAborted on each change in either direction. No other flag is reset when
        /// this one changes.
        /// </summary>
        public bool Aborted
        {
            get { return _aborted; }
            set
            {
                if (_aborted == value)
                {
                    return;
                }
                _aborted = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyAborted);
            }
        }

        /// <summary>
        /// Setting Homed true twice raises PropertyHomed once, and setting it back to false raises
        /// it again.
        /// </summary>
        public bool Homed
        {
            get { return _homed; }
            set
            {
                if (_homed == value)
                {
                    return;
                }
                _homed = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyHomed);
            }
        }

        /// <summary>
        /// Stored independently of Enabled and IsEnabled; a change raises only
        /// PropertyReadyToEnable.
        /// </summary>
        public bool ReadyToEnable
        {
            get { return _readyToEnable; }
            set
            {
                if (_readyToEnable == value)
                {
                    return;
                }
                _readyToEnable = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyReadyToEnable);
            }
        }

        /// <summary>
        /// Motion-side error flag, separate from SequencerError, with its own PropertyError member.
        /// </summary>
        public bool Error
        {
            get { return _error; }
            set
            {
                if (_error == value)
                {
                    return;
                }
                _error = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyError);
            }
        }

        /// <summary>
        /// Raises PropertyMotionComplete on each change of level, including the drop back to false.
        /// </summary>
        public bool MotionComplete
        {
            get { return _motionComplete; }
            set
            {
                if (_motionComplete == value)
                {
                    return;
                }
                _motionComplete = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyMotionComplete);
            }
        }

        /// <summary>
        /// Raises PropertyStepCompleted on each change of level, in both directions;
        /// StepCompletedEdge below is set separately.
        /// </summary>
        public bool StepCompleted
        {
            get { return _stepCompleted; }
            set
            {
                if (_stepCompleted == value)
                {
                    return;
                }
                _stepCompleted = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyStepCompleted);
            }
        }

        /// <summary>
        /// Auto-property with no equality guard and no event, so readers must poll it. Writing it
        /// never touches StepCompleted.
        /// </summary>
        public bool StepCompletedEdge { get; set; }

        /// <summary>
        /// A plain flag with the same guard: repeating the current value raises no
        /// PropertyConfigComplete.
        /// </summary>
        public bool ConfigComplete
        {
            get { return _configComplete; }
            set
            {
                if (_configComplete == value)
                {
                    return;
                }
                _configComplete = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyConfigComplete);
            }
        }

        /// <summary>
        /// Typed as Axis, not PlcAxis; the two enums share names and values, so a cast between them
        /// keeps the axis. For example, assigning Axis.Z after Axis.X stores 3 and raises
        /// PropertyCurrentAxis.
        /// </summary>
        public Axis CurrentAxis
        {
            get
            {
                return _currentAxis;
            }
            set
            {
                if (_currentAxis == value)
                {
                    return;
                }
                _currentAxis = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyCurrentAxis);
            }
        }

        /// <summary>
        /// IsHoming is independent of CurrentOpMode: changing the mode sets no activity flag, and
        /// each activity flag raises only its own member.
        /// </summary>
        public bool IsHoming
        {
            get
            {
                return _isHoming;
            }
            set
            {
                if (_isHoming == value)
                {
                    return;
                }
                _isHoming = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyIsHoming);
            }
        }

        /// <summary>
        /// Like IsHoming, this flag is stored apart from the mode, and nothing clears it when
        /// another activity flag is set.
        /// </summary>
        public bool IsAdjustingPosition
        {
            get
            {
                return _isAdjustingPosition;
            }
            set
            {
                if (_isAdjustingPosition == value)
                {
                    return;
                }
                _isAdjustingPosition = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyIsAdjustingPosition);
            }
        }

        /// <summary>
        /// Setting IsInching does not clear IsJogging or IsHoming; several activity flags can be
        /// true at once.
        /// </summary>
        public bool IsInching
        {
            get
            {
                return _isInching;
            }
            set
            {
                if (_isInching == value)
                {
                    return;
                }
                _isInching = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyIsInching);
            }
        }

        /// <summary>
        /// Raises PropertyIsJogging only on a real change; writing the same value again raises
        /// nothing.
        /// </summary>
        public bool IsJogging
        {
            get
            {
                return _isJogging;
            }
            set
            {
                if (_isJogging == value)
                {
                    return;
                }
                _isJogging = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyIsJogging);
            }
        }

        /// <summary>
        /// IsRunningProgram and ProgramRunActive are separate flags with separate members; setting
        /// one leaves the other unchanged.
        /// </summary>
        public bool IsRunningProgram
        {
            get
            {
                return _isRunningProgram;
            }
            set
            {
                if (_isRunningProgram == value)
                {
                    return;
                }
                _isRunningProgram = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyIsRunningProgram);
            }
        }

        /// <summary>
        /// Raises PropertyProgramRunActive independently of IsRunningProgram above.
        /// </summary>
        public bool ProgramRunActive
        {
            get
            {
                return _programRunActive;
            }
            set
            {
                if (_programRunActive == value)
                {
                    return;
                }
                _programRunActive = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyProgramRunActive);
            }
        }

        /// <summary>
        /// IsRunningCnc and CncRunActive follow the same split as the program pair, each with its
        /// own member.
        /// </summary>
        public bool IsRunningCnc
        {
            get
            {
                return _isRunningCnc;
            }
            set
            {
                if (_isRunningCnc == value)
                {
                    return;
                }
                _isRunningCnc = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyIsRunningCnc);
            }
        }

        /// <summary>
        /// Raises PropertyCncRunActive without affecting IsRunningCnc.
        /// </summary>
        public bool CncRunActive
        {
            get
            {
                return _cncRunActive;
            }
            set
            {
                if (_cncRunActive == value)
                {
                    return;
                }
                _cncRunActive = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyCncRunActive);
            }
        }

        /// <summary>
        /// Exact double comparison: 10.0 followed by 10.000001 raises PropertyPositionX twice,
        /// while writing 10.0 again raises nothing. NaN never equals itself, so every NaN
        /// assignment raises again.
        /// </summary>
        public double PositionX
        {
            get
            {
                return _positionX;
            }
            set
            {
                if (_positionX == value)
                {
                    return;
                }
                _positionX = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyPositionX);
            }
        }

        /// <summary>
        /// Each axis has its own member, so a handler can tell that only Y moved without comparing
        /// all nine positions.
        /// </summary>
        public double PositionY
        {
            get
            {
                return _positionY;
            }
            set
            {
                if (_positionY == value)
                {
                    return;
                }
                _positionY = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyPositionY);
            }
        }

        /// <summary>
        /// Same exact-equality guard as X; no unit or scale is applied here.
        /// </summary>
        public double PositionZ
        {
            get
            {
                return _positionZ;
            }
            set
            {
                if (_positionZ == value)
                {
                    return;
                }
                _positionZ = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyPositionZ);
            }
        }

        /// <summary>
        /// U, V and W raise their own members in the same way as the X, Y and Z axes.
        /// </summary>
        public double PositionU
        {
            get
            {
                return _positionU;
            }
            set
            {
                if (_positionU == value)
                {
                    return;
                }
                _positionU = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyPositionU);
            }
        }

        /// <summary>
        /// Raises PropertyPositionV only when the stored double changes.
        /// </summary>
        public double PositionV
        {
            get
            {
                return _positionV;
            }
            set
            {
                if (_positionV == value)
                {
                    return;
                }
                _positionV = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyPositionV);
            }
        }

        /// <summary>
        /// Raises PropertyPositionW; any double is accepted, with no range check.
        /// </summary>
        public double PositionW
        {
            get
            {
                return _positionW;
            }
            set
            {
                if (_positionW == value)
                {
                    return;
                }
                _positionW = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyPositionW);
            }
        }

        /// <summary>
        /// A, B and C use the same exact comparison as the other axes; the setter performs no
        /// conversion.
        /// </summary>
        public double PositionA
        {
            get
            {
                return _positionA;
            }
            set
            {
                if (_positionA == value)
                {
                    return;
                }
                _positionA = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyPositionA);
            }
        }

        /// <summary>
        /// Raises PropertyPositionB only when the new double differs from the stored one.
        /// </summary>
        public double PositionB
        {
            get
            {
                return _positionB;
            }
            set
            {
                if (_positionB == value)
                {
                    return;
                }
                _positionB = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyPositionB);
            }
        }

        /// <summary>
        /// Raises PropertyPositionC; assigning 0.0 to a fresh instance raises nothing.
        /// </summary>
        public double PositionC
        {
            get
            {
                return _positionC;
            }
            set
            {
                if (_positionC == value)
                {
                    return;
                }
                _positionC = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyPositionC);
            }
        }
        /// <summary>
        /// Stored as a double, while JogTask and InchTask carry Vel as an int; this setter performs
        /// no conversion or rounding.
        /// </summary>
        public double Velocity
        {
            get
            {
                return _velocity;
            }
            set
            {
                if (_velocity == value)
                {
                    return;
                }
                _velocity = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyVelocity);
            }
        }

        /// <summary>
        /// Raises PropertyAcceleration on a change; zero and negative values are accepted as given.
        /// </summary>
        public double Acceleration
        {
            get
            {
                return _acceleration;
            }
            set
            {
                if (_acceleration == value)
                {
                    return;
                }
                _acceleration = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyAcceleration);
            }
        }

        /// <summary>
        /// Kept separate from Acceleration, with its own member; setting one never changes the
        /// other.
        /// </summary>
        public double Deceleration
        {
            get
            {
                return _deceleration;
            }
            set
            {
                if (_deceleration == value)
                {
                    return;
                }
                _deceleration = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyDeceleration);
            }
        }

        /// <summary>
        /// Accepts any double, including zero or negative values. For example, writing 0.5 then 0.5
        /// raises PropertyInchStep once.
        /// </summary>
        public double InchStep
        {
            get
            {
                return _inchStep;
            }
            set
            {
                if (_inchStep == value)
                {
                    return;
                }
                _inchStep = value;
                DataChangedEvent?.Invoke(this, DataChangeType.PropertyInchStep);
            }
        }
    }
}
