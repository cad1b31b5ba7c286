/*
 * Names twenty entries from ControlWord at 0 to Statistic at 19, numbered by declaration order
 * because no member sets a value. Inserting or reordering a member shifts every later number.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    public enum ObjectDirectoryTypes : int
    {
        ControlWord,
        StatusWord,
        CommunicationMode,
        OffsetForceSensor,
        MotionMode,
        MotionVelocity,
        MotionPosition,
        ProgramNumber,
        DigitalInputs,
        DigitalOutputs,
        ActualPosition,
        ActualForce,
        ActualVelocity,
        MaximumPosition,
        MaximumForce,
        NOkReason,
        PartNumber,
        PartNumberOk,
        PartNumberNOk,
        Statistic,
    }
}
