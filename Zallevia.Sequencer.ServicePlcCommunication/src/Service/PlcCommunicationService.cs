using System;
using System.Threading;
using Zallevia.Sequencer.PlcCommunication.Communication;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Windows.Tcp.Communication;

namespace Zallevia.Sequencer.ServicePlcCommunication.Service
{
    /// <summary>
    /// Represents an PLC communication service.
    /// </summary>
    public class PlcCommunicationService : IPlcCommunicationService
    {
        private ITcpConnection _tcpConnection;
        private PlcCommunicationProtocoll _communicationProtocoll;
        /// <summary>
        /// Set only by Finalize and polled at the top of each message loop iteration. Once it is
        /// true, the loop exits on its next check and no further cyclic messages are exchanged.
        /// </summary>
        private bool _appEnded;
        /// <summary>
        /// Replaced on each successful connect. A loop whose thread is no longer this one ends on
        /// its next check, so only one loop sends and reads.
        /// </summary>
        private Thread _plcMessageThread;

        /// <summary>
        /// Current PlcState.
        /// </summary>
        public PlcState PlcState => _communicationProtocoll.PlcState;

        /// <summary>
        /// Current ConnectionState.
        /// </summary>
        public ConnectionState ConnectionState => _tcpConnection.ConnectionState;

        /// <summary>
        /// Current ConnectionConfiguration.
        /// </summary>
        public ConnectionConfiguration CurrentConnectionConfiguration => _tcpConnection.CurrentConnectionConfiguration;

        /// <summary>
        /// Event which updates when the connection state changes.
        /// </summary>
        public event EventHandler<ConnectionState> ConnectionStateChanged;

        /// <summary>
        /// Event which updates when a connection error has occured.
        /// </summary>
        public event EventHandler<ConnectionErrorType> ConnectionError;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlcCommunicationService"/> class.
        /// </summary>
        public PlcCommunicationService()
        {
            // The connection and the protocol are created once per instance. With the single
            // shared registration, every caller queues into the same protocol object.
            _tcpConnection = new WindowsSocketConnection();
            // Connection events are re-raised as this service's own events, so subscribers never
            // attach to the connection directly.
            _tcpConnection.ConnectionStateChanged += TcpConnectionOnConnectionStateChanged;
            _tcpConnection.ConnectionError += TcpConnectionOnConnectionError;
            _communicationProtocoll = new PlcCommunicationProtocoll();
        }

        /// <summary>
        /// Connects to the Zallevia PLC.
        /// </summary>
        /// <param name="connectionConfiguration">The connection configuration.</param>
        public void Connect(ConnectionConfiguration connectionConfiguration)
        {
            // Sequencer commands are disabled before every connection attempt, so callers must
            // call SetPlcEnabled(true) again after connecting.
            SetPlcEnabled(false);
            this._tcpConnection.ConnectAsync(connectionConfiguration, success =>
            {
                // The loop thread starts only when the connection succeeds. A failed attempt
                // starts no thread.
                if (success)
                {
                    // Each successful connect starts a new thread. It runs until the state leaves
                    // Connected/Reconnecting, a read returns null, or Finalize is called.
                    _plcMessageThread = new Thread(MessageLoop);
                    _plcMessageThread.Start();
                }
            });
        }

        /// <summary>
        /// Aborts the current connection attempt.
        /// </summary>
        public void AbortConnect()
        {
            this._tcpConnection.AbortConnect();
        }

        /// <summary>
        /// Disconnects from the PLC.
        /// </summary>
        public void Disconnect()
        {
            _tcpConnection.Disconnect();
        }

        /// <summary>
        /// Finalizes this instance for closing the application.
        /// </summary>
        public void Finalize()
        {
            // This only sets the flag. A thread blocked in Send or Read completes that call before
            // it sees the flag, and the connection is not closed here.
            _appEnded = true;
        }

        /// <summary>
        /// Sets the PLC enabled to allow commands from sequencer.
        /// </summary>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        public void SetPlcEnabled(bool enabled)
        {
            _communicationProtocoll.SetPlcEnabled(enabled);
        }

        /// <summary>
        /// Adds an referencing task.
        /// </summary>
        public void StartHoming()
        {
            // The command methods only hand work to the protocol object. Nothing is written to the
            // socket outside the message loop.
            _communicationProtocoll.AddHomeTask();
        }

        /// <summary>
        /// Jogs the specified axis.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="vel">The velocity.</param>
        /// <param name="acc">The acceleration.</param>
        /// <param name="dec">The deceleration.</param>
        /// <param name="positve">if set to <c>true</c> [positve].</param>
        public void Jog(PlcAxis axis, double vel, double acc, double dec, bool positve)
        {
            _communicationProtocoll.AddJogTask(axis, vel, acc, dec, positve);
        }

        /// <summary>
        /// Stops the current jog.
        /// </summary>
        public void EndJog()
        {
            _communicationProtocoll.AddEndJogTask();
        }

        /// <summary>
        /// Starts inching the specified axis.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="step">The step.</param>
        /// <param name="vel">The velocity.</param>
        /// <param name="acc">The acceleration.</param>
        /// <param name="dec">The deceleration.</param>
        /// <param name="positive">if set to <c>true</c> [positive].</param>
        public void Inch(PlcAxis axis, double step, double vel, double acc, double dec, bool positive)
        {
            _communicationProtocoll.AddInchTask(axis, step, vel, acc, dec, positive);
        }

        /// <summary>
        /// Aborts the inching.
        /// </summary>
        public void AbortInch()
        {
            _communicationProtocoll.AddInchAbortTask();
        }

        /// <summary>
        /// Drives the specified axes to a position.
        /// </summary>
        /// <param name="posX">The position for the x axis.</param>
        /// <param name="posY">The position for the y axis.</param>
        /// <param name="posZ">The position for the z axis.</param>
        /// <param name="vel">The velocity.</param>
        /// <param name="acc">The acceleration.</param>
        /// <param name="dec">The deceleration.</param>
        public void DriveToPosition(double posX, double posY, double posZ, double vel, double acc, double dec)
        {
            _communicationProtocoll.AddDriveToPositionTask(posX, posY, posZ, vel, acc, dec);
        }

        /// <summary>
        /// Starts the sequencer program.
        /// </summary>
        /// <param name="startProgramNum">The start program number.</param>
        /// <param name="startLineNum">The start line number.</param>
        /// <param name="stepMode">if set to <c>true</c> [step mode].</param>
        public void RunSequence(int startProgramNum, int startLineNum, bool stepMode)
        {
            // The protocol takes stepMode first, unlike this method's parameter order.
            _communicationProtocoll.AddRunSequencerProgramTask(stepMode, startProgramNum, startLineNum);
        }

        /// <summary>
        /// Runs the next sequencer step.
        /// </summary>
        public void RunSequenceStep()
        {
            _communicationProtocoll.AddRunSequencerStepTask();
        }
        /// <summary>
        /// Requests halting of the sequencer program.
        /// </summary>
        public void HaltSequencerProgram()
        {
            _communicationProtocoll.RequestHaltRunSequencerProgramTask();
        }

        /// <summary>
        /// Requests continuation of the sequencer program.
        /// </summary>
        public void HaltContinueSequencerProgram()
        {
            _communicationProtocoll.RequestContinueRunSequencerProgramTask();
        }

        /// <summary>
        /// This sets a single control-word flag and queues no task.
        /// </summary>
        public void SetSequencerControlWordState(SequencerControlWord controlWord, bool val)
        {
            _communicationProtocoll.SetSequencerControlWordState(controlWord, val);
        }
        /// <summary>
        /// Requests abortion of the sequencer program.
        /// </summary>
        public void AbortRunSequence()
        {
            _communicationProtocoll.RequestAbortRunSequencerProgramTask();
        }

        /// <summary>
        /// Starts the CNC program.
        /// </summary>
        /// <param name="stepMode">if set to <c>true</c> [step mode].</param>
        public void RunCncProgram(bool stepMode)
        {
            _communicationProtocoll.AddRunCncProgramTask(stepMode);
        }

        /// <summary>
        /// Runs the next CNC program step.
        /// </summary>
        public void RunCncProgramStep()
        {
            // Stepping reuses the CNC run task with stepMode true, so this queues the same task as
            // RunCncProgram(true).
            _communicationProtocoll.AddRunCncProgramTask(true);
        }

        /// <summary>
        /// Requests abortion of the CNC program.
        /// </summary>
        public void AbortRunCncProgram()
        {
            _communicationProtocoll.RequestAbortRunCncProgramTask();
        }
        /// <summary>
        /// Requests halting of the CNC program.
        /// </summary>
        public void HaltCncProgram()
        {
            _communicationProtocoll.RequestHaltRunCncProgramTask();
        }
        /// <summary>
        /// Requests continuation of the CNC program.
        /// </summary>
        public void HaltContinueCncProgram()
        {
            _communicationProtocoll.RequestContinueRunCncProgramTask();
        }
        private void TcpConnectionOnConnectionStateChanged(object sender, EventArgs eventArgs)
        {
            // The forwarded value is the connection state read at the moment of forwarding. The
            // incoming event args are ignored.
            ConnectionStateChanged?.Invoke(this, ConnectionState);
        }

        private void TcpConnectionOnConnectionError(object sender, ConnectionErrorType connectionErrorType)
        {
            ConnectionError?.Invoke(this, connectionErrorType);
        }

        /// <summary>
        /// Runs on its own thread with one exchange per iteration: send a cyclic message, read a
        /// 5-byte header, then read a body of the length the header gives.
        /// </summary>
        private void MessageLoop()
        {
            while (_appEnded == false && _plcMessageThread == Thread.CurrentThread)
            {
                // Any state other than Connected or Reconnecting ends the thread. Only a later
                // successful Connect starts a new one.
                if (_tcpConnection.ConnectionState != ConnectionState.Connected && _tcpConnection.ConnectionState != ConnectionState.Reconnecting)
                {
                    return;
                }

                if (_tcpConnection.ConnectionState == ConnectionState.Reconnecting)
                {
                    // During Reconnecting nothing is sent or read. The state is polled every 500 ms
                    // until it changes or Finalize is called.
                    Thread.Sleep(500);
                    continue;
                }

                // Write cyclic message.
                byte[] writingCyclicMessageArray = _communicationProtocoll.CreateCyclicMessage();
                // All socket writes come from this thread, because sending happens only here.
                this._tcpConnection.Send(writingCyclicMessageArray);

                // Read cyclic message.
                var readingCyclicMessageHeaderArray = this._tcpConnection.Read(5);

                // A null header read ends the loop without changing the connection state here.
                if (readingCyclicMessageHeaderArray == null)
                {
                    return;
                }

                // Parse cyclic message.
                var length = _communicationProtocoll.ReadHeader(readingCyclicMessageHeaderArray);

                // No data.
                if (length <= 0)
                {
                    // A header length of zero or less means no body follows. The next cycle's send
                    // starts immediately, with no delay.
                    continue;
                }

                // For example, if ReadHeader returns 40, exactly 40 more bytes are read before the
                // next send.
                var readingCyclicMessageArray = this._tcpConnection.Read(length);

                if (readingCyclicMessageArray == null)
                {
                    // A null body read ends the loop, the same way a null header read does.
                    return;
                }

                // Parse cyclic message.
                _communicationProtocoll.ReadCyclicMessage(readingCyclicMessageArray);
            }
        }
    }
}
