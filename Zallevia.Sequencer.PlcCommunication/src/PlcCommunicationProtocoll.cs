using System.Collections.Generic;
using Zallevia.Sequencer.PlcCommunication.Communication.Tasks;

namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    /// <summary>
    /// Erste Version des fuer die Kommunikation verwendeten Protokolls.
    /// </summary>
    public class PlcCommunicationProtocoll
    {
        #region internal fields

        /// <summary>
        /// The Add methods queue tasks. CreateCyclicMessage takes one task at a time and maps it
        /// onto request fields that persist between telegrams, and ReadCyclicMessage clears them
        /// when the status reports completion.
        /// </summary>
        private Queue<CyclicTask> _plcTaskQueue;

        private bool _toggle;

        private InchTask _inchTask;
        private InchAbortTask _inchAbortTask;
        private JogTask _jogTask;
        private HomeTask _homingTask;
        private RunCncProgramTask _runCncProgramTask;
        private RunSequencerProgramTask _runSequencerProgramTask;
        private RunSequencerStepTask _runSequencerStepTask;
        private DriveToPositionTask _driveToPositionTask;

        private PlcValueScaleFactor _valueScaleFactor;

        private bool _ackError;
        private bool _pause;
        private bool _inchInProgress;
        private bool _driveToPositionInProgress;
        private bool _inchStopped;
        private bool _driveToPositionStopped;
        private bool _jogInProgress;

        private bool _plcEnabled;
        private bool _resetRequested;
        private bool _startRequested;
        private bool _stopRequested;
        private bool _abortRequested;
        private bool _enableStepModeCncRequested;
        private bool _nextStepRequested;
        private bool _movePosFlag;
        private bool _moveNegFlag;
        private bool _jogActive;
        private bool _endJogRequested;
        private bool _endInchRequested;
        private bool _ackAllMFunctions;
        private bool _continueExecution;

        private bool _sequencerStartRequested;
        private bool _sequencerStopRequested;
        private bool _enableStepModeSequencerRequested;
        private bool _sequencerNextStepRequested;
        private bool _sequencerAbortRequested;
        private bool _sequencerWriteAccess;
        private bool _refreshFilesRunSequencerProgram = false;

        private int _sequencerStartProgramNumber;
        private int _sequencerStartLineNumber;

        private OpMode _requestedOpMode;
        private Axis _requestedAxis;
        private int _requestedInchStep;
        private int _requestedVel;
        private int _requestedAcc;
        private int _requestedDec;
        private int _targetPosX;
        private int _targetPosY;
        private int _targetPosZ;
        private int _targetPosA;
        private int _targetPosB;
        private int _targetPosC;
        private int _targetPosU;
        private int _targetPosV;
        private int _targetPosW;
        private int _timeOutCounter;

        private int _requestedVelPtp;
        private int _requestedAccPtp;
        private int _requestedDecPtp;
        #endregion

        /// <summary>
        /// Konstruktor. Erstellt eine neue Instanz der Klasse PlcCommunicationProtocoll initialisiert sie.
        /// </summary>
        public PlcCommunicationProtocoll()
        {
            _valueScaleFactor = PlcValueScaleFactor.FactorThousend;
            _requestedOpMode = OpMode.ModeAdjustPosition;
            PlcState = new PlcState();
            _plcTaskQueue = new Queue<CyclicTask>();
            // The status fields read in ReadCyclicMessage end at byte 80 of this length.
            CyclicProtocolReadLength = 82;
            _refreshFilesRunSequencerProgram = false;
        }

        /// <summary>
        /// The plc state.
        /// </summary>
        public PlcState PlcState { get; set; }

        /// <summary>
        /// ruft die Laenge des zyklischen Protokolls ab bzw legt sie fest
        /// </summary>
        public int CyclicProtocolReadLength { get; set; }

        /// <summary>
        /// Header Laenge des Protokolls
        /// </summary>
        public const int HEADER_LENGTH = 5;

        #region plc task methods

        /// <summary>
        /// Setzt den aktuellen Zustand der SPS ( An- / Ausgeschalettet )
        /// </summary>
        /// <param name="enabled">Wenn true wird die SPS gestartet. Wenn false deaktiviert. </param>
        public void SetPlcEnabled(bool enabled)
        {
            PlcState.Enabled = enabled;
            _plcEnabled = enabled;
        }

        /// <summary>
        /// Legt einen Jog Task fest.
        /// </summary>
        /// <param name="axis">The axis to jog.</param>
        /// <param name="vel">The jogging velocity.</param>
        /// <param name="acc">The jogging acceleration.</param>
        /// <param name="dec">The jogging deceleration.</param>
        /// <param name="positve">if set to <c>true</c> [positve].</param>
        public void AddJogTask(PlcAxis axis, double vel, double acc, double dec, bool positve)
        {
            // Each value is multiplied by the integer value of the scale factor and rounded to the
            // nearest integer. With a factor of 1000, 2.3456 is sent as 2346. The scaled value
            // must stay within int range.
            _plcTaskQueue.Enqueue(new Tasks.JogTask
            {
                Vel = (int)System.Math.Round(vel * (int)_valueScaleFactor),
                Acc = (int)System.Math.Round(acc * (int)_valueScaleFactor),
                Dec = (int)System.Math.Round(dec * (int)_valueScaleFactor),
                Axis = (Axis)axis,
                Positive = positve
            });
        }

        /// <summary>
        /// Beendet einen gerade ausgefuehrten Jog Task.
        /// </summary>
        public void AddEndJogTask()
        {
            _plcTaskQueue.Enqueue(new Tasks.EndJogTask());
        }

        /// <summary>
        /// Fuegt einen Referenzfahrt Task hinzu.
        /// </summary>
        public void AddHomeTask()
        {
            _plcTaskQueue.Enqueue(new Tasks.HomeTask());
        }

        /// <summary>
        /// Fuegt einen PointToPoint Task fuer X Y Z hinzu.
        /// </summary>
        /// <param name="posX">The position in X axis.</param>
        /// <param name="posY">The position in Y axis.</param>
        /// <param name="posZ">The position in Z axis.</param>
        /// <param name="vel">The movement velocity.</param>
        /// <param name="acc">The movement acceleration.</param>
        /// <param name="dec">The movement deceleration.</param>
        public void AddDriveToPositionTask(double posX, double posY, double posZ, double vel, double acc, double dec)
        {
            _plcTaskQueue.Enqueue(new Tasks.DriveToPositionTask
            {
                TargetPositionX = (int)System.Math.Round(posX * (int)_valueScaleFactor),
                TargetPositionY = (int)System.Math.Round(posY * (int)_valueScaleFactor),
                TargetPositionZ = (int)System.Math.Round(posZ * (int)_valueScaleFactor),
                Vel = (int)System.Math.Round(vel * (int)_valueScaleFactor),
                Acc = (int)System.Math.Round(acc * (int)_valueScaleFactor),
                Dec = (int)System.Math.Round(dec * (int)_valueScaleFactor),
                AdditionalAxis = AdditionalAxis.None
            });
        }

        /// <summary>
        /// Fuegt einen PointToPoint Task fuer X Y Z A hinzu.
        /// </summary>
        /// <param name="posX">The position in X axis.</param>
        /// <param name="posY">The position in Y axis.</param>
        /// <param name="posZ">The position in Z axis.</param>
        /// <param name="posA">The position in A axis.</param>
        public void AddDriveToPositionTaskABC(double posX, double posY, double posZ, double posA)
        {
            // The ABC overloads do not set Vel, Acc or Dec. If these are zero, CreateCyclicMessage
            // sends 1 × factor for vel and acc and -1 × factor for dec.
            _plcTaskQueue.Enqueue(new Tasks.DriveToPositionTask
            {
                TargetPositionX = (int)System.Math.Round(posX * (int)_valueScaleFactor),
                TargetPositionY = (int)System.Math.Round(posY * (int)_valueScaleFactor),
                TargetPositionZ = (int)System.Math.Round(posZ * (int)_valueScaleFactor),
                TargetPositionA = (int)System.Math.Round(posA * (int)_valueScaleFactor),
                AdditionalAxis = AdditionalAxis.A
            });
        }

        /// <summary>
        /// Fuegt einen PointToPoint Task fuer X Y Z A B hinzu.
        /// </summary>
        /// <param name="posX">The position in X axis.</param>
        /// <param name="posY">The position in Y axis.</param>
        /// <param name="posZ">The position in Z axis.</param>
        /// <param name="posA">The position in A axis.</param>
        /// <param name="posB">The position in B axis.</param>
        public void AddDriveToPositionTaskABC(double posX, double posY, double posZ, double posA, double posB)
        {
            _plcTaskQueue.Enqueue(new Tasks.DriveToPositionTask
            {
                TargetPositionX = (int)System.Math.Round(posX * (int)_valueScaleFactor),
                TargetPositionY = (int)System.Math.Round(posY * (int)_valueScaleFactor),
                TargetPositionZ = (int)System.Math.Round(posZ * (int)_valueScaleFactor),
                TargetPositionA = (int)System.Math.Round(posA * (int)_valueScaleFactor),
                TargetPositionB = (int)System.Math.Round(posB * (int)_valueScaleFactor),
                AdditionalAxis = AdditionalAxis.A | AdditionalAxis.B
            });
        }

        /// <summary>
        /// Fuegt einen PointToPoint Task fuer X Y Z A B C hinzu.
        /// </summary>
        /// <param name="posX">The position in X axis.</param>
        /// <param name="posY">The position in Y axis.</param>
        /// <param name="posZ">The position in Z axis.</param>
        /// <param name="posA">The position in A axis.</param>
        /// <param name="posB">The position in B axis.</param>
        /// <param name="posC">The position in C axis.</param>
        public void AddDriveToPositionTaskABC(double posX, double posY, double posZ, double posA, double posB, double posC)
        {
            _plcTaskQueue.Enqueue(new Tasks.DriveToPositionTask
            {
                TargetPositionX = (int)System.Math.Round(posX * (int)_valueScaleFactor),
                TargetPositionY = (int)System.Math.Round(posY * (int)_valueScaleFactor),
                TargetPositionZ = (int)System.Math.Round(posZ * (int)_valueScaleFactor),
                TargetPositionA = (int)System.Math.Round(posA * (int)_valueScaleFactor),
                TargetPositionB = (int)System.Math.Round(posB * (int)_valueScaleFactor),
                TargetPositionC = (int)System.Math.Round(posC * (int)_valueScaleFactor),
                AdditionalAxis = AdditionalAxis.A | AdditionalAxis.B | AdditionalAxis.C
            });
        }

        /// <summary>
        /// Fuegt einen PointToPoint Task fuer X Y Z U hinzu.
        /// </summary>
        /// <param name="posX">The position in X axis.</param>
        /// <param name="posY">The position in Y axis.</param>
        /// <param name="posZ">The position in Z axis.</param>
        /// <param name="posU">The position in U axis.</param>
        public void AddDriveToPositionTaskUVW(double posX, double posY, double posZ, double posU)
        {
            _plcTaskQueue.Enqueue(new Tasks.DriveToPositionTask
            {
                TargetPositionX = (int)System.Math.Round(posX * (int)_valueScaleFactor),
                TargetPositionY = (int)System.Math.Round(posY * (int)_valueScaleFactor),
                TargetPositionZ = (int)System.Math.Round(posZ * (int)_valueScaleFactor),
                TargetPositionA = (int)System.Math.Round(posU * (int)_valueScaleFactor),
                AdditionalAxis = AdditionalAxis.U
            });
        }

        /// <summary>
        /// Fuegt einen PointToPoint Task fuer X Y Z U V hinzu.
        /// </summary>
        /// <param name="posX">The position in X axis.</param>
        /// <param name="posY">The position in Y axis.</param>
        /// <param name="posZ">The position in Z axis.</param>
        /// <param name="posU">The position in U axis.</param>
        /// <param name="posV">The position in V axis.</param>
        public void AddDriveToPositionTaskUVW(double posX, double posY, double posZ, double posU, double posV)
        {
            _plcTaskQueue.Enqueue(new Tasks.DriveToPositionTask
            {
                TargetPositionX = (int)System.Math.Round(posX * (int)_valueScaleFactor),
                TargetPositionY = (int)System.Math.Round(posY * (int)_valueScaleFactor),
                TargetPositionZ = (int)System.Math.Round(posZ * (int)_valueScaleFactor),
                TargetPositionA = (int)System.Math.Round(posU * (int)_valueScaleFactor),
                TargetPositionB = (int)System.Math.Round(posV * (int)_valueScaleFactor),
                AdditionalAxis = AdditionalAxis.U | AdditionalAxis.V
            });
        }

        /// <summary>
        /// Fuegt einen PointToPoint Task fuer X Y Z U V W hinzu.
        /// </summary>
        /// <param name="posX">The position in X axis.</param>
        /// <param name="posY">The position in Y axis.</param>
        /// <param name="posZ">The position in Z axis.</param>
        /// <param name="posU">The position in U axis.</param>
        /// <param name="posV">The position in V axis.</param>
        /// <param name="posW">The position in W axis.</param>
        public void AddDriveToPositionTaskUVW(double posX, double posY, double posZ, double posU, double posV, double posW)
        {
            _plcTaskQueue.Enqueue(new Tasks.DriveToPositionTask
            {
                TargetPositionX = (int)System.Math.Round(posX * (int)_valueScaleFactor),
                TargetPositionY = (int)System.Math.Round(posY * (int)_valueScaleFactor),
                TargetPositionZ = (int)System.Math.Round(posZ * (int)_valueScaleFactor),
                TargetPositionA = (int)System.Math.Round(posU * (int)_valueScaleFactor),
                TargetPositionB = (int)System.Math.Round(posV * (int)_valueScaleFactor),
                TargetPositionC = (int)System.Math.Round(posW * (int)_valueScaleFactor),
                AdditionalAxis = AdditionalAxis.U | AdditionalAxis.V | AdditionalAxis.W
            });
        }

        /// <summary>
         /// Fuegt einen Inch Zumethat Task hinzu.
         /// </summary>
         /// <param name="axis">The axis to move.</param>
         /// <param name="step">The step to move.</param>
         /// <param name="vel">The moving velocity.</param>
         /// <param name="acc">The moving acceleration.</param>
         /// <param name="dec">The moving deceleration.</param>
         /// <param name="positve">if set to <c>true</c>, moves in positve direction.</param>
        public void AddInchTask(PlcAxis axis, double step, double vel, double acc, double dec, bool positve)
        {
            _plcTaskQueue.Enqueue(new Tasks.InchTask
            {
                Vel = (int)System.Math.Round(vel * (int)_valueScaleFactor),
                Acc = (int)System.Math.Round(acc * (int)_valueScaleFactor),
                Dec = (int)System.Math.Round(dec * (int)_valueScaleFactor),
                Positive = positve,
                Axis = (Axis)axis,
                Step = (int)System.Math.Round(step * (int)_valueScaleFactor)
            });
        }

        /// <summary>
        /// Stoppt einen Inch Zumethat Task waehrend der Ausfuehrung.
        /// </summary>
        public void AddInchAbortTask()
        {
            _plcTaskQueue.Enqueue(new Tasks.InchAbortTask());
        }

        /// <summary>
        /// Adds the Run sequencer Program task.
        /// </summary>
        /// <param name="stepwise">if set to <c>true</c> [stepwise].</param>
        /// <param name="startProgramNumber">The start program number.</param>
        /// <param name="startLineNumber">The start line number.</param>
        public void AddRunSequencerProgramTask(bool stepwise, int startProgramNumber, int startLineNumber)
        {
                _plcTaskQueue.Enqueue(new Tasks.RunSequencerProgramTask
                {
                    Stepwise = stepwise,
                    LineNumber = startLineNumber,
                    ProgramNumber = startProgramNumber
                });
        }

        /// <summary>
        /// Adds the Run sequencer Step task.
        /// </summary>
        public void AddRunSequencerStepTask()
        {
                _plcTaskQueue.Enqueue(new Tasks.RunSequencerStepTask());
        }

        /// <summary>
        /// Requests the abort Run sequencer Program task.
        /// </summary>
        public void RequestAbortRunSequencerProgramTask()
        {
            // The run flags are cleared at once. The abort flag stays raised until the next
            // program start clears it at the start of the run, or until
            // SetSequencerControlWordState resets it.
            _sequencerAbortRequested = true;

            PlcState.IsRunningProgram = false;
            PlcState.ProgramRunActive = false;
        }

        /// <summary>
        /// Requests the halt Run sequencer Program task.
        /// </summary>
        public void RequestHaltRunSequencerProgramTask()
        {
            _sequencerStopRequested = true;
        }

        /// <summary>
        /// Requests the continue Run sequencer Program task.
        /// </summary>
        public void RequestContinueRunSequencerProgramTask()
        {
            _sequencerStopRequested = false;
        }

        /// <summary>
        /// Sets the state of the sequencer control word.
        /// </summary>
        /// <param name="controlWord">The control word.</param>
        /// <param name="val">if set to <c>true</c> [value].</param>
        public void SetSequencerControlWordState(SequencerControlWord controlWord, bool val)
        {
            // ContinuousMode and StepMode write the same flag, so ContinuousMode false switches
            // step mode on.
            switch (controlWord)
            {
                case SequencerControlWord.Start:
                    _sequencerStartRequested = val;
                    break;
                case SequencerControlWord.Stop:
                    _sequencerStopRequested = val;
                    break;
                case SequencerControlWord.Abort:
                    _sequencerAbortRequested = val;
                    break;
                case SequencerControlWord.ActivateNextStep:
                    _sequencerNextStepRequested = val;
                    break;
                case SequencerControlWord.ContinuousMode:
                    _enableStepModeSequencerRequested = !val;
                    break;
                case SequencerControlWord.StepMode:
                    _enableStepModeSequencerRequested = val;
                    break;
                case SequencerControlWord.WriteAccess:
                    _sequencerWriteAccess = val;
                    // Write access is mirrored into PlcState so the state shows the requested
                    // value before the PLC responds.
                    this.PlcState.SequencerWriteAccess = val;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds the Run CNC program task.
        /// </summary>
        /// <param name="stepwise">if set to <c>true</c> [stepwise].</param>
        public void AddRunCncProgramTask(bool stepwise)
        {
                _plcTaskQueue.Enqueue(new Tasks.RunCncProgramTask
                {
                    Stepwise = stepwise
                });
        }

        /// <summary>
        /// Requests the abort Run CNC program task.
        /// </summary>
        public void RequestAbortRunCncProgramTask()
        {
            // The abort flag is cleared in ReadCyclicMessage when the status reports
            // MotionComplete, Aborted or bit 8.
            _abortRequested = true;
        }

        /// <summary>
        /// Requests the continue Run CNC program task.
        /// </summary>
        public void ReqeustContinueRunCncProgramTask()
        {
            // This has the same effect as RequestContinueRunCncProgramTask: it clears stop and
            // queues a next step through _continueExecution.
            _stopRequested = false;
            _continueExecution = true;
            _nextStepRequested = true;
        }

        /// <summary>
        /// Requests the halt Run CNC program task.
        /// </summary>
        public void RequestHaltRunCncProgramTask()
        {
            // This has the same effect as RequestStopRunCncProgramTask.
            _stopRequested = true;
            _nextStepRequested = false;
        }

        /// <summary>
        /// Requests the continue Run CNC program task.
        /// </summary>
        public void RequestContinueRunCncProgramTask()
        {
            _stopRequested = false;
            _continueExecution = true;
            _nextStepRequested = true;
        }

        /// <summary>
        /// Requests the stop Run CNC program task.
        /// </summary>
        public void RequestStopRunCncProgramTask()
        {
            _stopRequested = true;
            _nextStepRequested = false;
        }
        #endregion

        #region protocol read and create

        /// <summary>
        /// Reads the header of the message.
        /// </summary>
        /// <param name="data">Actuall data in bytes (byte[]). </param>
        public int ReadHeader(byte[] data)
        {
            // At least 5 bytes are required. The length at bytes 1–2 is read in host byte order;
            // for the telegram this class sends it is 80.
            var version = data[0];
            var protocolLength = System.BitConverter.ToInt16(data, 1);
            var channel = data[3];
            var type = data[4];

            return protocolLength;
        }

        //Read PLC State
        public void ReadCyclicMessage(byte[] data)
        {
            if (data == null) return;
            // Offsets are relative to the status payload without the five-byte header, and the
            // last field read ends at byte 80. Lines reading data[] or BitConverter directly need
            // at least 56 bytes or they throw. Fields read through SubByteArray past the end come
            // back as zero instead.
            var statusFlags = System.BitConverter.ToInt16(data, 0);
            var eventFlags = data[2];
            var opMode = data[3];
            var axis = data[4];
            var inchStep = System.BitConverter.ToInt32(SubByteArray(data, 5, 4), 0);
            var posX = System.BitConverter.ToInt32(SubByteArray(data, 21, 4), 0);
            var posY = System.BitConverter.ToInt32(SubByteArray(data, 25, 4), 0);
            var posZ = System.BitConverter.ToInt32(SubByteArray(data, 29, 4), 0);
            var accel = System.BitConverter.ToInt32(SubByteArray(data, 13, 4), 0);
            var vel = System.BitConverter.ToInt32(SubByteArray(data, 9, 4), 0);
            var decel = System.BitConverter.ToInt32(SubByteArray(data, 17, 4), 0);
            var posA = System.BitConverter.ToInt32(SubByteArray(data, 33, 4), 0);
            var posB = System.BitConverter.ToInt32(SubByteArray(data, 37, 4), 0);
            var posC = System.BitConverter.ToInt32(SubByteArray(data, 41, 4), 0);
            // Unused//unknown
            var someZeros = System.BitConverter.ToInt16(SubByteArray(data, 45, 2), 0);

            someZeros = System.BitConverter.ToInt16(SubByteArray(data, 47, 2), 0);

            var proccessStatus = System.BitConverter.ToInt16(SubByteArray(data, 49, 2), 0);
            var programNumber = System.BitConverter.ToInt16(SubByteArray(data, 51, 2), 0);
            var stepNumber = System.BitConverter.ToInt16(SubByteArray(data, 53, 2), 0);
            var actualZoneStatus = data[55];
            var posU = System.BitConverter.ToInt32(SubByteArray(data, 56, 4), 0);
            var posV = System.BitConverter.ToInt32(SubByteArray(data, 60, 4), 0);
            var posW = System.BitConverter.ToInt32(SubByteArray(data, 64, 4), 0);
            var posU2 = System.BitConverter.ToInt32(SubByteArray(data, 68, 4), 0);
            var posV2 = System.BitConverter.ToInt32(SubByteArray(data, 72, 4), 0);
            var posW2 = System.BitConverter.ToInt32(SubByteArray(data, 76, 4), 0);

            //update position only on change
            if ((double)posX / (int)_valueScaleFactor != PlcState.PositionX
                || (double)posY / (int)_valueScaleFactor != PlcState.PositionY
                || (double)posZ / (int)_valueScaleFactor != PlcState.PositionZ)
            {
                // The raw value is divided by the factor; raw 12345 with a factor of 1000 gives
                // 12.345. All three fields are written when any one of them differs.
                PlcState.PositionX = (double)posX / (int)_valueScaleFactor;
                PlcState.PositionY = (double)posY / (int)_valueScaleFactor;
                PlcState.PositionZ = (double)posZ / (int)_valueScaleFactor;
            }
            if ((double)posU / (int)_valueScaleFactor != PlcState.PositionU
                || (double)posV / (int)_valueScaleFactor != PlcState.PositionV
                || (double)posW / (int)_valueScaleFactor != PlcState.PositionW)
            {
                PlcState.PositionU = (double)posU / (int)_valueScaleFactor;
                PlcState.PositionV = (double)posV / (int)_valueScaleFactor;
                PlcState.PositionW = (double)posW / (int)_valueScaleFactor;
            }
            if ((double)posU2 / (int)_valueScaleFactor != PlcState.PositionA
                || (double)posV2 / (int)_valueScaleFactor != PlcState.PositionB
                || (double)posW2 / (int)_valueScaleFactor != PlcState.PositionC)
            {
                // A/B/C are taken from the words at 68–79, not from the ones at 33–44. These are
                // the same slots the outgoing telegram uses for the A, B and C targets, after
                // U/V/W.
                PlcState.PositionA = (double)posU2 / (int)_valueScaleFactor;
                PlcState.PositionB = (double)posV2 / (int)_valueScaleFactor;
                PlcState.PositionC = (double)posW2 / (int)_valueScaleFactor;
            }

            PlcState.CurrentOpMode = (OpMode)opMode;
            PlcState.IsEnabled = IsBitSet(statusFlags, 0);
            PlcState.IsMoving = IsBitSet(statusFlags, 2);
            PlcState.MotionComplete = IsBitSet(statusFlags, 9);
            PlcState.Aborted = IsBitSet(statusFlags, 5);
            PlcState.Resetting = IsBitSet(statusFlags, 1);
            PlcState.HaltActive = IsBitSet(statusFlags, 4);
            PlcState.Homed = IsBitSet(statusFlags, 6);
            // This must run before StepCompleted is overwritten on the next line. It is true for
            // exactly one status telegram, the one where bit 12 goes from 0 to 1. If the two lines
            // are swapped, the comparison is always false and no edge is ever seen.
            PlcState.StepCompletedEdge = PlcState.StepCompleted != IsBitSet(statusFlags, 12) && IsBitSet(statusFlags, 12); // Rising edge in StepCompleted bit
            PlcState.StepCompleted = IsBitSet(statusFlags, 12); // MotionComplete einmalig pro Positionsfahrt || ModeRunCncFile-mStep abgeschlossen
            PlcState.IsBusy = IsBitSet(statusFlags, 13);

            PlcState.SequencerCurrentProgramNumber = programNumber;
            PlcState.SequencerCurrentStepNumber = stepNumber;
            PlcState.SequencerReady = IsBitSet(proccessStatus, 0);
            PlcState.SequencerBusy = IsBitSet(proccessStatus, 1);
            PlcState.SequencerError = IsBitSet(proccessStatus, 2);
            PlcState.SequencerDone = IsBitSet(proccessStatus, 3);

            // The run flags follow the done bit only while a run is marked. An abort request
            // clears them without waiting for the PLC.
            if (PlcState.SequencerDone && PlcState.IsRunningProgram)
            {
                PlcState.IsRunningProgram = false;
                PlcState.ProgramRunActive = false;
            }

            var ack = IsBitSet(statusFlags, 8);

            PlcState.CurrentAxis = (Axis)axis;
            PlcState.InchStep = (double)inchStep / (int)_valueScaleFactor;
            PlcState.Velocity = (double)vel / (int)_valueScaleFactor;
            PlcState.Acceleration = (double)accel / (int)_valueScaleFactor;
            PlcState.Deceleration = (double)decel / (int)_valueScaleFactor;

            // A reset request lasts at most until the next status telegram.
            _resetRequested = false;

            #region Zumachen fahren

            // Inching counts as finished when the PLC reports neither busy nor moving.
            // PlcState.IsInching itself is cleared later, through _inchStopped, in a
            // CreateCyclicMessage call that takes no new task.
            if (PlcState.IsInching && !PlcState.IsBusy && !PlcState.IsMoving)
            {
                _inchTask = null;
                _inchInProgress = false;
                _inchStopped = true;
                _startRequested = false;
                _abortRequested = false;
                _movePosFlag = false;
                _moveNegFlag = false;
                // _pause holds back the next task for one outgoing telegram. CreateCyclicMessage
                // clears it only after building its message, so a finished task is followed by one
                // telegram with no new task.
                _pause = true;
            }

            #endregion
            // Either StepCompleted or MotionComplete ends the move. IsAdjustingPosition is cleared
            // later, through _driveToPositionStopped.
            if (PlcState.IsAdjustingPosition)
            {
                if (PlcState.StepCompleted || PlcState.MotionComplete)
                {
                    _driveToPositionTask = null;
                    _driveToPositionInProgress = false;
                    _driveToPositionStopped = true;

                    _startRequested = false;
                    _abortRequested = false;
                    _pause = true;
                }
            }

            // Homing ends when the Homed bit is seen while IsHoming is set.
            if (PlcState.IsHoming && PlcState.Homed)
            {
                _homingTask = null;
                PlcState.IsHoming = false;
                _startRequested = false;
                _abortRequested = false;
                _pause = true;
            }

            #region Programm durchgelaufen

            // A run ends on MotionComplete, Aborted or a rising step edge. A step edge does not
            // end it while the PLC reports halt, or while a continue request is pending.
            // CncRunActive, stop and abort are cleared only for MotionComplete or Aborted, so an
            // edge in step mode ends the current step but leaves the run active.
            if (PlcState.IsRunningCnc)
            {
                if (PlcState.MotionComplete || PlcState.Aborted || PlcState.StepCompletedEdge) /* Es wird angenommen, dass die Programmausführung bzw. der mstep des 
                                                                                                                          * Programmes abgeschlossen ist. */
                {
                    if (!PlcState.HaltActive || !PlcState.StepCompletedEdge)
                    {
                        if (!PlcState.StepCompletedEdge || !_continueExecution)
                        {
                            if (PlcState.MotionComplete || PlcState.Aborted)
                            {
                                PlcState.CncRunActive = false;
                                _stopRequested = false;
                                _abortRequested = false;
                            }

                            PlcState.IsRunningCnc = false;
                            _startRequested = false;
                            _nextStepRequested = false;
                            _ackAllMFunctions = false;
                        }
                    }
                }
            }

            #endregion

            #region nächster Mstep

            // A pending continue turns into start, ack-all and next-step on the first status
            // telegram without a rising step edge. _continueExecution is consumed here, so one
            // request yields one step.
            if (PlcState.IsRunningCnc && !_stopRequested && !PlcState.StepCompletedEdge && _continueExecution)
            {
                _continueExecution = false;
                _startRequested = true;
                _ackAllMFunctions = true;
                _nextStepRequested = true;
            }

            #endregion

            #region Jogging beenden

            // An end request takes effect only while the matching motion is in progress. It drops
            // start and both move flags in the next outgoing telegram.
            if ((_endJogRequested && _jogInProgress) || (_endInchRequested && _inchInProgress))
            {
                _startRequested = false;
                _movePosFlag = false;
                _moveNegFlag = false;
                _endJogRequested = false;
                _endInchRequested = false;
                _jogActive = false;
                _jogInProgress = false;
                _pause = true;
            }

            #endregion


            #region Abbruch registrieren

            // Status bit 8 clears the jog, inch, point-to-point, homing and sequencer-program
            // tasks and every move request. It also sets _pause like a normal completion.
            if (ack)
            {
                _jogTask = null;
                _driveToPositionTask = null;
                _inchTask = null;
                _homingTask = null;
                _runSequencerProgramTask = null;
                _driveToPositionInProgress = false;
                _driveToPositionStopped = true;
                _inchInProgress = false;
                _inchStopped = true;
                _startRequested = false;
                _abortRequested = false;
                _movePosFlag = false;
                _moveNegFlag = false;
                _endJogRequested = false;
                _jogActive = false;
                _jogInProgress = false;
                _pause = true;
            }

            #endregion

            // _toggle flips once per status telegram. CreateCyclicMessage takes a new task and
            // sends the set-op-mode bit only while it is true, so these happen at most on every
            // second status telegram. The stepwise CNC start below also steps through its phases
            // on this value.
            _toggle = !_toggle;
        }

        public void ReadAcyclicMessage(byte[] data)
        {
        }


        /// <summary>
        /// Erstellt eine aktuelle Instanz der zyklischen Nachricht
        /// </summary>
        /// <returns></returns>
        public byte[] CreateCyclicMessage()
        {
            #region jogging

            // Handle end of a jogging task (in that cycle)
            if (_jogInProgress && _plcTaskQueue.Count > 0 && _plcTaskQueue.Peek() is Tasks.EndJogTask)
            {
                // EndJogTask is taken from the head only while a jog is running. If it reaches the
                // head with no jog running, the generic dequeue below takes it, it matches none of
                // the task types there, and it is dropped.
                _plcTaskQueue.Dequeue();
                _endJogRequested = true;
            }

            // Handle end of a inching task (in that cycle)
            if (this.PlcState.IsInching && _plcTaskQueue.Count > 0 && _plcTaskQueue.Peek() is Tasks.InchAbortTask)
            {
                // The same rule as for EndJogTask applies here, but keyed on PlcState.IsInching,
                // which stays set for a few telegrams after the inch has finished. Only an inch
                // that is pending or in progress takes the end request, so a finished one leaves
                // none behind for the next inch.
                _plcTaskQueue.Dequeue();
                _endInchRequested = _inchInProgress || _inchTask != null;
            }

            #endregion

            #region get new Task?

            // Get next Task
            if (_inchTask == null && _jogTask == null && _runSequencerProgramTask == null && _driveToPositionTask == null &&
                _homingTask == null && _runCncProgramTask == null &&
                _toggle && !_driveToPositionInProgress && !_inchInProgress && !_jogInProgress)
            {
                // A new task is taken only when no jog, inch, point-to-point, homing,
                // sequencer-program or CNC task is pending or in progress, and only on a toggle-true
                // call. The _pause check inside also skips the call right after a completion.
                lock (_plcTaskQueue)
                {
                    if (_plcTaskQueue.Count > 0 && !_pause)
                    {
                        var task = _plcTaskQueue.Dequeue();
                        _jogTask = task as JogTask;
                        _inchTask = task as InchTask;
                        _inchAbortTask = task as InchAbortTask;
                        _homingTask = task as HomeTask;
                        _runSequencerProgramTask = task as RunSequencerProgramTask;
                        _runSequencerStepTask = task as RunSequencerStepTask;
                        _runCncProgramTask = task as RunCncProgramTask;
                        _driveToPositionTask = task as DriveToPositionTask;

                        // A zero step is dropped without reaching the PLC. After scaling that
                        // includes small steps; for example, 0.0004 with a factor of 1000
                        // rounds to 0.
                        if (_inchTask != null && _inchTask.Step == 0)
                        {
                            _inchTask = null;
                        }

                        if (_jogTask != null)
                        {
                            _jogActive = true;
                        }
                    }
                    else if (_inchStopped)
                    {
                        //handle special case where kommunication lacks telegram for kommunicating stop of inching
                        PlcState.IsInching = false;
                        _inchStopped = false;
                    }
                    else if (_driveToPositionStopped)
                    {
                        //handle special case where kommunication lacks telegram for kommunicating stop of drive to position
                        PlcState.IsAdjustingPosition = false;
                        _driveToPositionStopped = false;
                    }
                }
            }

            #endregion

            #region map Task to RTC

            // Handle Tasks
            if (_driveToPositionTask != null)
            {
                // There are three phases. First the op mode is requested. Then, while the axes are
                // not moving, start and the targets are repeated in every telegram. Once the
                // status reports moving, the task is dropped and marked in progress; completion is
                // picked up in ReadCyclicMessage.
                PlcState.IsAdjustingPosition = true;
                // The op mode is requested until the status reports it. The set-op-mode bit is
                // sent only on toggle-true calls.
                if (PlcState.CurrentOpMode != OpMode.ModeAdjustPosition)
                {
                    _requestedOpMode = OpMode.ModeAdjustPosition;
                }
                else if (PlcState.IsMoving)
                {
                    _driveToPositionTask = null;
                    _driveToPositionInProgress = true;
                }
                else
                {
                    _startRequested = true;
                    _targetPosX = _driveToPositionTask.TargetPositionX;
                    _targetPosY = _driveToPositionTask.TargetPositionY;
                    _targetPosZ = _driveToPositionTask.TargetPositionZ;
                    _requestedVel = _driveToPositionTask.Vel;
                    _requestedAcc = _driveToPositionTask.Acc ;
                    _requestedDec = _driveToPositionTask.Dec;

                    // Only the axes flagged in AdditionalAxis are copied. The other target fields
                    // keep whatever the last task that set them left, because the _targetPos
                    // fields persist across telegrams.
                    if (_driveToPositionTask.AdditionalAxis.HasFlag(AdditionalAxis.A))
                    {
                        _targetPosA = _driveToPositionTask.TargetPositionA;
                    }
                    if (_driveToPositionTask.AdditionalAxis.HasFlag(AdditionalAxis.B))
                    {
                        _targetPosB = _driveToPositionTask.TargetPositionB;
                    }
                    if (_driveToPositionTask.AdditionalAxis.HasFlag(AdditionalAxis.C))
                    {
                        _targetPosC = _driveToPositionTask.TargetPositionC;
                    }

                    if (_driveToPositionTask.AdditionalAxis.HasFlag(AdditionalAxis.U))
                    {
                        _targetPosU = _driveToPositionTask.TargetPositionU;
                    }
                    if (_driveToPositionTask.AdditionalAxis.HasFlag(AdditionalAxis.V))
                    {
                        _targetPosV = _driveToPositionTask.TargetPositionV;
                    }
                    if (_driveToPositionTask.AdditionalAxis.HasFlag(AdditionalAxis.W))
                    {
                        _targetPosW = _driveToPositionTask.TargetPositionW;
                    }
                }
            }
            else if (_inchTask != null)
            {
                // The axis, step and move flags are repeated in every telegram until the status
                // reports busy. After that IsInching is set and the task is released; the end is
                // detected in ReadCyclicMessage.
                if (PlcState.CurrentOpMode != OpMode.ModeInch)
                {
                    _requestedOpMode = OpMode.ModeInch;
                }
                else if (PlcState.IsBusy)
                {
                    PlcState.IsInching = true;
                    _inchTask = null;
                    _inchInProgress = true;
                }
                else
                {
                    _requestedAxis = _inchTask.Axis;
                    _requestedInchStep = _inchTask.Step;
                    _requestedVel = _inchTask.Vel;
                    _requestedAcc = _inchTask.Acc;
                    _requestedDec = _inchTask.Dec;
                    _movePosFlag = _inchTask.Positive;
                    _moveNegFlag = !_inchTask.Positive;
                }
            }
            else if (_jogTask != null)
            {
                PlcState.IsJogging = true;
                if (PlcState.CurrentOpMode != OpMode.ModeJog)
                {
                    _requestedOpMode = OpMode.ModeJog;
                }
                else
                {
                    // The jog parameters are copied once and the task is released. The move flags
                    // stay set through _jogInProgress until an end-jog request is matched in
                    // ReadCyclicMessage.
                    if (_endJogRequested == false)
                    {
                        _requestedAxis = _jogTask.Axis;
                        _requestedVel = _jogTask.Vel;
                        _requestedAcc = _jogTask.Acc;
                        _requestedDec = _jogTask.Dec;
                        _movePosFlag = _jogTask.Positive;
                        _moveNegFlag = !_jogTask.Positive;
                        _jogInProgress = true;
                    }
                    _jogTask = null;
                }
            }
            else if (_runSequencerProgramTask != null)
            {
                if (PlcState.CurrentOpMode != OpMode.ModeAdjustPosition)
                {
                    _requestedOpMode = OpMode.ModeAdjustPosition; // !!! stay in Adjust position when running Sequencer Programs !!!
                }
                else
                {
                    // In this class the latch is set false only in the constructor. So the first
                    // sequencer-program task of an instance does not start. It clears every
                    // sequencer request flag and write access, and stays pending; the start goes
                    // out on a later telegram.
                    if (_refreshFilesRunSequencerProgram == false /*Nur einmalig nach einem neuen Connect*/)
                    {
                        _sequencerStartRequested = false;
                        _sequencerStopRequested = false;
                        _sequencerNextStepRequested = false;
                        _sequencerAbortRequested = false;
                        _sequencerWriteAccess = false;
                        PlcState.SequencerWriteAccess = false;
                        PlcState.IsRunningProgram = false;
                        PlcState.ProgramRunActive = false;
                        _refreshFilesRunSequencerProgram = true;
                    }
                    else if (_sequencerStartRequested)
                    {
                        // The start bit is still raised from the run before. It is lowered for this
                        // telegram and the task stays pending, so the start goes out as a new edge.
                        _sequencerStartRequested = false;
                    }
                    else
                    {
                        _sequencerAbortRequested = false;
                        _sequencerStartRequested = true;
                        _sequencerStopRequested = false;
                        _enableStepModeSequencerRequested = _runSequencerProgramTask.Stepwise;
                        _sequencerStartProgramNumber = _runSequencerProgramTask.ProgramNumber;
                        _sequencerStartLineNumber = _runSequencerProgramTask.LineNumber;
                        _runSequencerProgramTask = null;
                        PlcState.IsRunningProgram = true;
                        PlcState.ProgramRunActive = true;
                    }
                }
            }
            else if (_runSequencerStepTask != null)
            {
                // This is a two-telegram pulse: next-step is raised in one message and lowered in
                // the next, which also finishes the task. It does not depend on _toggle.
                if (_sequencerNextStepRequested == false)
                {
                    _sequencerNextStepRequested = true;
                }
                else
                {
                    _sequencerNextStepRequested = false;
                    _runSequencerStepTask = null;
                }
            }
            else if (_runCncProgramTask != null)
            {
                // Start with the op mode already ModeRunCncFile and start not requested. A
                // toggle-false telegram sets step mode, the next toggle-true telegram adds start,
                // and the following toggle-false telegram adds ack-all and next-step and marks the
                // run active. Step mode is therefore on the wire at least one telegram before
                // start.
                if (_runCncProgramTask.Stepwise)
                {
                    if (PlcState.CurrentOpMode != OpMode.ModeRunCncFile)
                    {
                        _requestedOpMode = OpMode.ModeRunCncFile;
                    }
                    else if (!_toggle)
                    {
                        _enableStepModeCncRequested = true;
                    }
                    else if (_toggle && _enableStepModeCncRequested)
                    {
                        _startRequested = true;
                    }

                    if (!_toggle && _enableStepModeCncRequested && _startRequested)
                    {
                        _ackAllMFunctions = true;
                        _nextStepRequested = true;
                        PlcState.IsRunningCnc = true;
                        PlcState.CncRunActive = true;
                        _runCncProgramTask = null;
                    }
                }
                else
                {
                    if (PlcState.CurrentOpMode != OpMode.ModeRunCncFile)
                    {
                        _requestedOpMode = OpMode.ModeRunCncFile;
                    }
                    else
                    {
                        _enableStepModeCncRequested = false;
                        _ackAllMFunctions = true;
                        _startRequested = true;
                        PlcState.IsRunningCnc = true;
                        PlcState.CncRunActive = true;
                        _runCncProgramTask = null;
                    }
                }
            }

            // This runs after the else-if chain, so in the same call its op-mode request replaces
            // one set above.
            if (_homingTask != null)
            {
                PlcState.IsHoming = true;
                if (PlcState.CurrentOpMode != OpMode.ModeHome)
                {
                    _requestedOpMode = OpMode.ModeHome;
                }
                else
                {
                    _homingTask = null;
                    _startRequested = true;
                }
            }

            // Get PlcState
            if (PlcState.CurrentOpMode == OpMode.ModeJog && !_jogActive)
            {
                // IsJogging drops once the controller is in jog mode with no jog active.
                // _jogActive is cleared when a jog ends or on status bit 8.
                PlcState.IsJogging = false;
            }

            // workaround PLC
            if (_requestedDec > 0)
            {
                // Deceleration must go out negative, and zero values are replaced. For example,
                // Dec 500 becomes -500 and Vel 0 becomes 1 × factor. The negated value is stored
                // back, so it stays negative in later telegrams. It is sent as uint, so -500
                // arrives as 0xFFFFFE0C.
                _requestedDec = -_requestedDec;
            }
            if (_requestedVel == 0)
            {
                _requestedVel = 1 * (int)_valueScaleFactor;
            }
            if (_requestedDec == 0)
            {
                _requestedDec = -1 * (int)_valueScaleFactor;
            }
            if (_requestedAcc == 0)
            {
                _requestedAcc = 1 * (int)_valueScaleFactor;
            }
            // The PTP fields receive the vel/acc/dec just normalized, so both groups in the
            // telegram carry the same numbers.
            _requestedVelPtp = _requestedVel;
            _requestedAccPtp = _requestedAcc;
            _requestedDecPtp = _requestedDec;
            if (_requestedDecPtp > 0)
            {
                _requestedDecPtp = -_requestedDecPtp;
            }
            if (_requestedVelPtp == 0)
            {
                _requestedVelPtp = 1 * (int)_valueScaleFactor;
            }
            if (_requestedDecPtp == 0)
            {
                _requestedDecPtp = -1 * (int)_valueScaleFactor;
            }
            if (_requestedAccPtp == 0)
            {
                _requestedAccPtp = 1 * (int)_valueScaleFactor;
            }

            // end workaround

            #endregion

            var msg = CreateCyclicRpdoMessage(
                _plcEnabled,
                _resetRequested,
                _startRequested,
                _stopRequested,
                _abortRequested,
                _requestedOpMode != PlcState.CurrentOpMode && _toggle,
                _enableStepModeCncRequested,
                _nextStepRequested,
                _movePosFlag,
                _moveNegFlag,
                _requestedOpMode,
                _ackAllMFunctions,
                _requestedAxis,
                _requestedInchStep,
                _requestedVel,
                _requestedAcc,
                _requestedDec,
                _ackError,
                _targetPosX,
                _targetPosY,
                _targetPosZ,
                _targetPosA,
                _targetPosB,
                _targetPosC,
                _targetPosU,
                _targetPosV,
                _targetPosW,
                _requestedVelPtp,
                _requestedAccPtp,
                _requestedDecPtp,
                _sequencerStartRequested,
                _sequencerStopRequested,
                !_enableStepModeSequencerRequested,
                _enableStepModeSequencerRequested,
                _sequencerNextStepRequested,
                _sequencerAbortRequested,
                _sequencerWriteAccess,
                _sequencerStartProgramNumber,
                _sequencerStartLineNumber,
                _toggle
                );

            // This is cleared after the message is built, so the next call may take a task again.
            _pause = false;
            return msg;
        }
        #endregion

        #region Acyclic Read/Write

        public byte[] CreateAcyclicMessageReadObject(ObjectEntry objectEntry)
        {
            return CreateAcyclicReadMessage(false, objectEntry.Index, objectEntry.SubIndex);
        }

        /// <summary>
        /// Creates the acyclic message to write an object.
        /// </summary>
        /// <param name="objectEntry">The object entry.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public byte[] CreateAcyclicMessageWriteObject(ObjectEntry objectEntry, int value)
        {
            // The number of data bytes follows the overload chosen: 4 for int and uint, 8 for long
            // and ulong, 2 for short and ushort. objectEntry.DataType does not change it.
            return CreateAcyclicWriteMessage(false, objectEntry.Index, objectEntry.SubIndex, (byte)objectEntry.DataType, System.BitConverter.GetBytes(value));
        }

        public byte[] CreateAcyclicMessageWriteObject(ObjectEntry objectEntry, uint value)
        {
            return CreateAcyclicWriteMessage(false, objectEntry.Index, objectEntry.SubIndex, (byte)objectEntry.DataType, System.BitConverter.GetBytes(value));
        }

        public byte[] CreateAcyclicMessageWriteObject(ObjectEntry objectEntry, long value)
        {
            return CreateAcyclicWriteMessage(false, objectEntry.Index, objectEntry.SubIndex, (byte)objectEntry.DataType, System.BitConverter.GetBytes(value));
        }

        public byte[] CreateAcyclicMessageWriteObject(ObjectEntry objectEntry, ulong value)
        {
            return CreateAcyclicWriteMessage(false, objectEntry.Index, objectEntry.SubIndex, (byte)objectEntry.DataType, System.BitConverter.GetBytes(value));
        }

        public byte[] CreateAcyclicMessageWriteObject(ObjectEntry objectEntry, short value)
        {
            return CreateAcyclicWriteMessage(false, objectEntry.Index, objectEntry.SubIndex, (byte)objectEntry.DataType, System.BitConverter.GetBytes(value));
        }

        public byte[] CreateAcyclicMessageWriteObject(ObjectEntry objectEntry, ushort value)
        {
            return CreateAcyclicWriteMessage(false, objectEntry.Index, objectEntry.SubIndex, (byte)objectEntry.DataType, System.BitConverter.GetBytes(value));
        }

        #endregion


        #region Basic message creation

        /// <summary>
        /// Creates the byte message for cyclic rpdo to the RTC Box.
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        /// <param name="reset">if set to <c>true</c> [reset].</param>
        /// <param name="start">if set to <c>true</c> [start is requested].</param>
        /// <param name="stop">if set to <c>true</c> [stop is requested].</param>
        /// <param name="abort">if set to <c>true</c> [abort is requested].</param>
        /// <param name="setOpMode">if set to <c>true</c> [set operation mode is requested].</param>
        /// <param name="enableStepModeCnc">if set to <c>true</c> [enable step mode for the running CNC Program].</param>
        /// <param name="nextStep">if set to <c>true</c> [next step is requested].</param>
        /// <param name="movePos">if set to <c>true</c> [moves to the inching set positive direction].</param>
        /// <param name="moveNeg">if set to <c>true</c> [moves to the inching set negative direction].</param>
        /// <param name="opMode">The operation mode.</param>
        /// <param name="cncRunAckAllMFunctions">if set to <c>true</c> [the CNC Program shall handle all MCode functions automatically].</param>
        /// <param name="axis">The axis.</param>
        /// <param name="inchStepTimesTen">The inch step times ten.</param>
        /// <param name="velTimesTen">The vel times ten.</param>
        /// <param name="accTimesTen">The acc times ten.</param>
        /// <param name="decTimesTen">The dec times ten.</param>
        /// <param name="ackError">if set to <c>true</c> [acknowledge error is requested].</param>
        /// <param name="ptpTargetX">The ptp target x.</param>
        /// <param name="ptpTargetY">The ptp target y.</param>
        /// <param name="ptpTargetZ">The ptp target z.</param>
        /// <param name="ptpTargetA">The ptp target a.</param>
        /// <param name="ptpTargetB">The ptp target b.</param>
        /// <param name="ptpTargetC">The ptp target c.</param>
        /// <param name="ptpTargetU">The ptp target u.</param>
        /// <param name="ptpTargetV">The ptp target v.</param>
        /// <param name="ptpTargetW">The ptp target w.</param>
        /// <param name="ptpVel">The ptp velocity.</param>
        /// <param name="ptpAcc">The ptp acceleration.</param>
        /// <param name="ptpDec">The ptp deceleration.</param>
        /// <param name="sequencerStartProgram">if set to <c>true</c> [sequencer start program].</param>
        /// <param name="sequencerStopProgram">if set to <c>true</c> [sequencer stop program].</param>
        /// <param name="sequencerContinuousMode">if set to <c>true</c> [sequencer continuous mode].</param>
        /// <param name="sequencerStepMode">if set to <c>true</c> [sequencer step mode].</param>
        /// <param name="sequencerActivateStep">if set to <c>true</c> [sequencer activate step].</param>
        /// <param name="sequencerAbort">if set to <c>true</c> [sequencer abort].</param>
        /// <param name="sequencerWriteAccess">if set to <c>true</c> [sequencer write access].</param>
        /// <param name="sequencerStartProgramNumber">The sequencer start program number.</param>
        /// <param name="sequencerStartStepNumber">The sequencer start step number.</param>
        /// <param name="toggle">if set to <c>true</c> [toggle].</param>
        /// <returns>An Array of CyclicRpdo messages as byte.</returns>
        byte[] CreateCyclicRpdoMessage(bool enabled, bool reset, bool start, bool stop, bool abort, bool setOpMode, bool enableStepModeCnc, bool nextStep, bool movePos, bool moveNeg,
            OpMode opMode, bool cncRunAckAllMFunctions, Axis axis, int inchStepTimesTen, int velTimesTen, int accTimesTen, int decTimesTen, bool ackError,
            int ptpTargetX, int ptpTargetY, int ptpTargetZ, int ptpTargetA, int ptpTargetB, int ptpTargetC, int ptpTargetU, int ptpTargetV, int ptpTargetW,
            int ptpVel, int ptpAcc, int ptpDec,
            bool sequencerStartProgram, bool sequencerStopProgram, bool sequencerContinuousMode, bool sequencerStepMode, bool sequencerActivateStep, bool sequencerAbort,
            bool sequencerWriteAccess, int sequencerStartProgramNumber, int sequencerStartStepNumber, bool toggle)
        {
            // The enable bit is a pulse. It is sent until the status telegram reports enabled,
            // then it is cleared both here and in PlcState.Enabled through SetPlcEnabled. Enabling
            // again needs a new SetPlcEnabled(true).
            if (PlcState.IsEnabled && enabled)
            {
                enabled = false;
                SetPlcEnabled(false);
            }


            // Control word bits are: 0 enable, 1 reset, 2 move positive, 3 move negative, 4 start,
            // 5 stop, 6 abort, 7–8 zero, 9 ack all M functions, 10 CNC step mode, 11 next step, 12
            // ack error, 13 set op mode.
            var controlWord = 0;
            controlWord |= enabled ? 1 : 0;
            controlWord |= (reset ? 1 : 0) << 1;
            controlWord |= (movePos ? 1 : 0) << 2;
            controlWord |= (moveNeg ? 1 : 0) << 3;
            controlWord |= (start ? 1 : 0) << 4;
            controlWord |= (stop ? 1 : 0) << 5;
            controlWord |= (abort ? 1 : 0) << 6;
            controlWord |= 0 << 7;
            controlWord |= 0 << 8;
            controlWord |= (cncRunAckAllMFunctions ? 1 : 0) << 9;
            controlWord |= (enableStepModeCnc ? 1 : 0) << 10;
            controlWord |= (nextStep ? 1 : 0) << 11;
            controlWord |= (ackError ? 1 : 0) << 12;
            controlWord |= (setOpMode ? 1 : 0) << 13;

            // Continuous and step mode are built from the same flag inverted, so exactly one of
            // bits 2 and 3 is set.
            var sequencerControlWord = 0;
            sequencerControlWord |= sequencerStartProgram ? 1 : 0;
            sequencerControlWord |= (sequencerStopProgram ? 1 : 0) << 1;
            sequencerControlWord |= (sequencerContinuousMode ? 1 : 0) << 2;
            sequencerControlWord |= (sequencerStepMode ? 1 : 0) << 3;
            sequencerControlWord |= (sequencerActivateStep ? 1 : 0) << 4;
            sequencerControlWord |= (sequencerAbort ? 1 : 0) << 5;
            sequencerControlWord |= (sequencerWriteAccess ? 1 : 0) << 6;

            // The payload after the five header bytes is 80 bytes, which matches the length field.
            // It is made up of 2 control word + 1 timeout + 1 op mode + 1 axis + 4×4
            // inch/vel/acc/dec + 3×4 X/Y/Z + 3×4 PTP vel/acc/dec + 2 + 2 fixed words + 2 sequencer
            // control word + 2 program + 2 step + 1 zone + 3×4 U/V/W + 3×4 A/B/C, giving 85 bytes
            // in total. Adding, dropping or resizing a field means changing the length bytes too.
            // BitConverter writes in host byte order, so the fields are little-endian on the usual
            // platforms.
            var byteMessage = CreateByteSequence(
                new byte[] { 0x12 }, //RPDO (0x12 = 18)
                new byte[] { 0x50, 0x00 }, //protocol length in bytes (0x50 = 80)
                new byte[] { 0x00 }, // channel
                new byte[] { 0xfe }, // type
                System.BitConverter.GetBytes((ushort)controlWord),
                new byte[] { 0x01 }, // timeout which is not needed -> 1
                new byte[] { (byte)opMode }, //operation mode
                new byte[] { (byte)axis },
                System.BitConverter.GetBytes((uint)inchStepTimesTen),
                System.BitConverter.GetBytes((uint)velTimesTen),
                System.BitConverter.GetBytes((uint)accTimesTen),
                System.BitConverter.GetBytes((uint)decTimesTen),
                System.BitConverter.GetBytes((uint)ptpTargetX),
                System.BitConverter.GetBytes((uint)ptpTargetY),
                System.BitConverter.GetBytes((uint)ptpTargetZ),
                System.BitConverter.GetBytes((uint)ptpVel),
                System.BitConverter.GetBytes((uint)ptpAcc),
                System.BitConverter.GetBytes((uint)ptpDec),
                System.BitConverter.GetBytes((ushort)100),
                System.BitConverter.GetBytes((ushort)0),
                System.BitConverter.GetBytes((ushort)sequencerControlWord),
                System.BitConverter.GetBytes((ushort)sequencerStartProgramNumber),
                System.BitConverter.GetBytes((ushort)sequencerStartStepNumber),
                new byte[] { 0x00 }, //zone number
                System.BitConverter.GetBytes((uint)ptpTargetU),
                System.BitConverter.GetBytes((uint)ptpTargetV),
                System.BitConverter.GetBytes((uint)ptpTargetW),
                System.BitConverter.GetBytes((uint)ptpTargetA),
                System.BitConverter.GetBytes((uint)ptpTargetB),
                System.BitConverter.GetBytes((uint)ptpTargetC)                
            );

            return byteMessage;
        }

        byte[] CreateAcyclicWriteMessage(bool acknowledge, ushort objectIndex, byte subIndex, byte dataType, byte[] dataBytes)
        {
            // Reversing turns BitConverter's host-order bytes into big-endian on a little-endian
            // host, which matches the swapped header fields. It reverses the caller's array in
            // place.
            System.Array.Reverse(dataBytes);

            // Each field is swapped before GetBytes, so on a little-endian host it goes out
            // big-endian; for example, 0x11 becomes 00 11. The length is 4 plus the data bytes: 8
            // for int, 12 for long, 6 for short.
            var byteMessage = CreateByteSequence(
                System.BitConverter.GetBytes(this.SwapEndianness((ushort)0x11)), //write
                System.BitConverter.GetBytes(this.SwapEndianness((uint)0)), //Timeout
                System.BitConverter.GetBytes(this.SwapEndianness((uint)(4 + dataBytes.Length))), // Length, numOfElements+Index+... 01 Index
                System.BitConverter.GetBytes(this.SwapEndianness((ushort)(acknowledge == true ? 1 : 0))),
                System.BitConverter.GetBytes(this.SwapEndianness((uint)0)), //agreement
                System.BitConverter.GetBytes(this.SwapEndianness((ushort)objectIndex)),
                System.BitConverter.GetBytes(this.SwapEndianness((ushort)subIndex)),
                System.BitConverter.GetBytes(this.SwapEndianness((ushort)dataType)),
                dataBytes
            );

            return byteMessage;
        }

        byte[] CreateAcyclicReadMessage(bool acknowledge, ushort objectIndex, byte subIndex)
        {
            // A read request uses the same layout as a write, with a fixed length of 4, data type
            // 0 and no data bytes.
            var byteMessage = CreateByteSequence(
                System.BitConverter.GetBytes(this.SwapEndianness((ushort)0x10)), //read
                System.BitConverter.GetBytes(this.SwapEndianness((uint)0)), //Timeout
                System.BitConverter.GetBytes(this.SwapEndianness((uint)4)), // Length, numOfElements+Index0
                System.BitConverter.GetBytes(this.SwapEndianness((ushort)(acknowledge == true ? 1 : 0))),
                System.BitConverter.GetBytes(this.SwapEndianness((uint)0)), //agreement
                System.BitConverter.GetBytes(this.SwapEndianness((ushort)objectIndex)),
                System.BitConverter.GetBytes(this.SwapEndianness((ushort)subIndex)),
                System.BitConverter.GetBytes(this.SwapEndianness((ushort)0))
            );

            return byteMessage;
        }

        /// <summary>
        /// The segments are concatenated in argument order; a null segment throws.
        /// </summary>
        private byte[] CreateByteSequence(params byte[][] byteSegments)
        {
            var totalLength = 0;

            for (var i = 0; i < byteSegments.Length; i++)
            {
                totalLength += byteSegments[i].Length;
            }

            var byteSequence = new byte[totalLength];

            var offset = 0;
            for (var i = 0; i < byteSegments.Length; i++)
            {
                System.Buffer.BlockCopy(byteSegments[i], 0, byteSequence, offset, byteSegments[i].Length);
                offset += byteSegments[i].Length;
            }

            return byteSequence;
        }

        private bool IsBitSet(int i, int pos)
        {
            // Bit 0 is the least significant bit.
            return (i & (1 << pos)) != 0;
        }

        private bool IsBitSet(byte b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }

        private uint SwapEndianness(uint x)
        {
            // For example, 0x11223344 becomes 0x44332211.
            return ((x & 0x000000ff) << 24) + //Move byte 3 to byte 0
                   ((x & 0x0000ff00) << 8) + //Move byte 1 to byte 2
                   ((x & 0x00ff0000) >> 8) + //Move byte 2 to byte 1
                   ((x & 0xff000000) >> 24); //Move byte 0 to byte 3
        }

        private ushort SwapEndianness(ushort x)
        {
            // For example, 0x1234 becomes 0x3412.
            return (ushort)(((x & 0x00ff) << 8) | // Add the 8 bits in x << 8
                            ((x >> 8) & 0xff)); // Add the 8 bits in x >> 8
        }

        private byte[] SwapEndiannessOfBytes(byte[] bytes)
        {
            var result = new byte[bytes.Length];

            for (int i = 0; i < bytes.Length; i++)
            {
                result[i] = bytes[bytes.Length - 1 - i];
            }

            return result;
        }

        /// <summary>
        /// Positions past the end of the source stay zero. For example, 4 bytes from offset 78 of
        /// an 80-byte array give two data bytes followed by two zeros. A negative startAt throws.
        /// </summary>
        private byte[] SubByteArray(byte[] bytes, int startAt, int length)
        {
            var result = new byte[length];

            for (var i = 0; i < length; i++)
            {
                if (i + startAt >= bytes.Length) break;
                result[i] = bytes[i + startAt];
            }


            return result;
        }

        #endregion
    }
}
