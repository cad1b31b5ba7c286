/*
 * An empty CyclicTask subclass, distinguished from the others only by its type.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication.Tasks
{
    public class InchAbortTask : CyclicTask
    {
    }
}
