/*
 * Seven commands numbered 0 to 6 by declaration order, with no explicit values.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    public enum SequencerControlWord : int
    {
        Start,
        Stop,
        ContinuousMode,
        StepMode,
        ActivateNextStep,
        Abort,
        WriteAccess
    }
}
