// Part of the PLC stand-in (outside hardware that cannot be had here): the PLC side of the cyclic
// protocol on TCP 4444, one instance per connection. Little-endian; positions, speeds and steps
// are int32 times 1000.
using System;
using System.IO;
using System.Linq;

namespace Zallevia.Stubs
{
    /// <summary>
    /// Turns each 85-byte telegram of the PC into one status reply (5 header bytes, 80 body bytes)
    /// and plays enable, homing, jog, inch, point-to-point moves, sequencer and CNC runs.
    /// </summary>
    internal sealed class CyclicPlc
    {
        public const int TelegramLength = 85;
        private const int MoveReplies = 5;
        private const int RepliesPerSequencerStep = 10;

        // Control word bits of the telegram.
        private const int Enable = 1 << 0;
        private const int MovePositive = 1 << 2;
        private const int MoveNegative = 1 << 3;
        private const int Start = 1 << 4;
        private const int Abort = 1 << 6;
        private const int AckAllMFunctions = 1 << 9;
        private const int SetOpMode = 1 << 13;

        // Sequencer control word bits of the telegram.
        private const int SequencerStart = 1 << 0;
        private const int SequencerHalt = 1 << 1;
        private const int SequencerContinuous = 1 << 2;
        private const int SequencerNextStep = 1 << 4;
        private const int SequencerAbort = 1 << 5;

        // Status bits of the reply.
        private const int Enabled = 1 << 0;
        private const int Moving = 1 << 2;
        private const int HaltActive = 1 << 4;
        private const int Aborted = 1 << 5;
        private const int Homed = 1 << 6;
        private const int MotionComplete = 1 << 9;
        private const int StepCompleted = 1 << 12;
        private const int Busy = 1 << 13;

        // Process status bits of the reply.
        private const int Ready = 1 << 0;
        private const int ProcessBusy = 1 << 1;
        private const int ProcessError = 1 << 2;
        private const int Done = 1 << 3;

        // Op modes.
        private const byte ModeConfig = 10;
        private const byte ModeHome = 20;
        private const byte ModeJog = 30;
        private const byte ModeInch = 40;
        private const byte ModeAdjustPosition = 50;
        private const byte ModeRunCnc = 60;
        private const byte ModeRunCncFile = 70;

        private enum Motion { None, Home, Inch, PointToPoint, Cnc }

        /// <summary>
        /// Positions by axis number: 1 X, 2 Y, 3 Z, 4 A, 5 B, 6 C, 7 U, 8 V, 9 W.
        /// </summary>
        private readonly int[] _position = new int[10];
        private int[] _from;
        private int[] _to;
        private Motion _motion;
        private int _motionReplies;

        private byte _opMode = ModeConfig;
        private int _status;
        private int _statusOneReply;
        private int _lastControl;
        private int _lastSequencer;

        private readonly string _appFolder;
        private int _process = Ready;
        private int _program;
        private int _step;
        private int _lastStep;
        private int _sequencerReplies;

        /// <param name="appFolder">The PLC's folder of the uploaded project, where the sequencer
        /// finds its programs.</param>
        public CyclicPlc(string appFolder)
        {
            _appFolder = appFolder;
        }

        public byte[] Answer(byte[] telegram)
        {
            int control = BitConverter.ToUInt16(telegram, 5);
            int sequencer = BitConverter.ToUInt16(telegram, 54);
            int rising = control & ~_lastControl;
            int sequencerRising = sequencer & ~_lastSequencer;
            bool cncStart = (control & (Start | AckAllMFunctions)) == (Start | AckAllMFunctions)
                            && (_lastControl & (Start | AckAllMFunctions)) != (Start | AckAllMFunctions);
            _lastControl = control;
            _lastSequencer = sequencer;
            int axis = telegram[9];
            int moving = 0;

            if ((control & SetOpMode) != 0)
                _opMode = telegram[8];
            if ((rising & Enable) != 0)
                _status |= Enabled;
            if ((rising & Abort) != 0)
            {
                _motion = Motion.None;
                _statusOneReply |= Aborted;
            }

            switch (_opMode)
            {
                case ModeHome:
                    if ((rising & Start) != 0)
                        StartMotion(Motion.Home, 1, 0, 2, 0, 3, 0);
                    break;
                case ModeJog:
                    if ((control & (MovePositive | MoveNegative)) != 0)
                    {
                        // vel / 1000 units per second for 10 ms a reply.
                        _position[axis] += ((control & MovePositive) != 0 ? 1 : -1) * BitConverter.ToInt32(telegram, 14) / 100;
                        moving = Moving;
                    }
                    break;
                case ModeInch:
                    if ((rising & (MovePositive | MoveNegative)) != 0)
                        StartMotion(Motion.Inch, axis, _position[axis] + ((control & MovePositive) != 0 ? 1 : -1) * BitConverter.ToInt32(telegram, 10));
                    else if (_motion == Motion.Inch && (control & (MovePositive | MoveNegative)) == 0)
                        _motion = Motion.None;
                    break;
                case ModeAdjustPosition:
                    if ((rising & Start) != 0)
                        StartMotion(Motion.PointToPoint, 1, BitConverter.ToInt32(telegram, 26), 2, BitConverter.ToInt32(telegram, 30), 3, BitConverter.ToInt32(telegram, 34));
                    break;
                case ModeRunCnc:
                case ModeRunCncFile:
                    if (cncStart)
                        StartMotion(Motion.Cnc);
                    break;
            }

            if (_motion != Motion.None && _motionReplies < MoveReplies)
            {
                _motionReplies++;
                for (int i = 1; i < _position.Length; i++)
                    _position[i] = _from[i] + (int)((long)(_to[i] - _from[i]) * _motionReplies / MoveReplies);
                moving = Busy | Moving;
            }
            else if (_motion != Motion.None)
            {
                _status |= _motion == Motion.Home ? Homed : 0;
                _statusOneReply |= _motion == Motion.PointToPoint || _motion == Motion.Cnc ? MotionComplete | StepCompleted : 0;
                _motion = Motion.None;
            }

            int halt = RunSequencer(telegram, sequencer, sequencerRising);

            byte[] reply = Reply(_status | _statusOneReply | moving | halt, telegram);
            _statusOneReply = 0;
            return reply;
        }

        /// <summary>
        /// Moves to the current positions with the given (axis, target) pairs changed, over
        /// <see cref="MoveReplies"/> busy replies; the reply after them ends the motion.
        /// </summary>
        private void StartMotion(Motion motion, params int[] axisTargets)
        {
            _from = (int[])_position.Clone();
            _to = (int[])_position.Clone();
            for (int i = 0; i < axisTargets.Length; i += 2)
                _to[axisTargets[i]] = axisTargets[i + 1];
            _motion = motion;
            _motionReplies = 0;
            _statusOneReply &= ~(MotionComplete | StepCompleted);
        }

        /// <summary>
        /// Runs the started program of the uploaded project, one step per line of its
        /// PRG_NNNN.CSV, continuously or one step per next-step request, and returns the halt
        /// status bit. A program that was not uploaded sets the error bit instead.
        /// </summary>
        private int RunSequencer(byte[] telegram, int sequencer, int sequencerRising)
        {
            if ((sequencerRising & SequencerAbort) != 0)
            {
                _process = Ready;
                _statusOneReply |= Aborted;
            }
            else if ((sequencerRising & SequencerStart) != 0)
            {
                _program = Math.Max((int)BitConverter.ToUInt16(telegram, 56), 1);
                _step = Math.Max((int)BitConverter.ToUInt16(telegram, 58), 1);
                _sequencerReplies = 0;
                string file = Path.Combine(_appFolder, "PRG_" + _program.ToString("D4") + ".CSV");
                bool uploaded = File.Exists(file);
                _process = uploaded ? ProcessBusy : Ready | ProcessError;
                _lastStep = uploaded ? File.ReadAllLines(file).Count(line => line.Length > 0) : 0;
            }

            if (_process != ProcessBusy)
                return 0;
            if ((sequencer & SequencerHalt) != 0)
                return HaltActive;

            bool nextStep = (sequencer & SequencerContinuous) != 0
                ? ++_sequencerReplies % RepliesPerSequencerStep == 0
                : (sequencerRising & SequencerNextStep) != 0;
            if (nextStep && _step >= _lastStep)
                _process = Ready | Done;
            else if (nextStep)
                _step++;
            return 0;
        }

        private byte[] Reply(int status, byte[] telegram)
        {
            var reply = new byte[5 + 80];
            reply[0] = 0x12;
            BitConverter.GetBytes((short)80).CopyTo(reply, 1);

            const int body = 5;
            BitConverter.GetBytes((ushort)status).CopyTo(reply, body + 0);
            reply[body + 3] = _opMode;
            // Axis, inch step, vel, acc and dec as requested.
            Array.Copy(telegram, 9, reply, body + 4, 17);
            for (int axis = 1; axis <= 3; axis++)
                BitConverter.GetBytes(_position[axis]).CopyTo(reply, body + 21 + 4 * (axis - 1));
            BitConverter.GetBytes((ushort)_process).CopyTo(reply, body + 49);
            BitConverter.GetBytes((ushort)_program).CopyTo(reply, body + 51);
            BitConverter.GetBytes((ushort)_step).CopyTo(reply, body + 53);
            // U, V, W, then A, B, C.
            for (int i = 0; i < 3; i++)
            {
                BitConverter.GetBytes(_position[7 + i]).CopyTo(reply, body + 56 + 4 * i);
                BitConverter.GetBytes(_position[4 + i]).CopyTo(reply, body + 68 + 4 * i);
            }
            return reply;
        }
    }
}
