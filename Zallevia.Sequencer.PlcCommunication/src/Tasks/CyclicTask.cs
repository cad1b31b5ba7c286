namespace Zallevia.Sequencer.PlcCommunication.Communication.Tasks
{
    /// <summary>
    /// Cyclic task base class.
    /// </summary>
    public class CyclicTask
    {

    }
}
