/*
 * Defines how callers control a PLC link: connect and disconnect with state and error events, then
 * homing, jog, inch, positioning and sequencer or CNC program commands. In PlcCommunicationService
 * the commands are handed to a protocol object and reach the PLC through a message loop started by
 * each successful Connect.
 */
using System;
using Zallevia.Sequencer.PlcCommunication.Communication;

namespace Zallevia.Sequencer.ServicePlcCommunication.Interface
{
    public interface IPlcCommunicationService
    {
        PlcState PlcState { get; }
        ConnectionState ConnectionState { get; }
        ConnectionConfiguration CurrentConnectionConfiguration { get; }
        event EventHandler<ConnectionState> ConnectionStateChanged;
        event EventHandler<ConnectionErrorType> ConnectionError;
        /// <summary>
        /// PlcCommunicationService disables the PLC here first, so SetPlcEnabled(true) is needed
        /// again after connecting.
        /// </summary>
        void Connect(ConnectionConfiguration connectionCon);
        void AbortConnect();
        void Disconnect();
        /// <summary>
        /// Only ends the message loop; the connection stays open.
        /// </summary>
        void Finalize();
        void SetPlcEnabled(bool enabled);
        void StartHoming();
        void Jog(PlcAxis axis, double vel, double acc, double dec, bool positve);
        void EndJog();
        void Inch(PlcAxis axis, double step, double vel, double acc, double dec, bool positive);
        void AbortInch();
        void DriveToPosition(double posX, double posY, double posZ, double vel, double acc, double dec);
        void RunSequence(int startProgramNum, int startLineNum, bool stepMode);
        void RunSequenceStep();
        void AbortRunSequence();
        void HaltSequencerProgram();
        void HaltContinueSequencerProgram();
        void SetSequencerControlWordState(SequencerControlWord controlWord, bool val);
        void RunCncProgram(bool stepMode);
        void RunCncProgramStep();
        void AbortRunCncProgram();
        void HaltCncProgram();
        void HaltContinueCncProgram();
    }
}
