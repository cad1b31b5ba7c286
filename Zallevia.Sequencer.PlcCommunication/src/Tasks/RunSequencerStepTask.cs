namespace Zallevia.Sequencer.PlcCommunication.Communication.Tasks
{
    /// <summary>
    /// Used for control the sequencer program step execution
    /// Used for next step process
    /// </summary>
    public class RunSequencerStepTask : CyclicTask
    {
    }
}
