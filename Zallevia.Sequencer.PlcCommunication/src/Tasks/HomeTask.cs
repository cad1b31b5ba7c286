/*
 * Has no fields of its own; the type alone carries its meaning.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication.Tasks
{
    public class HomeTask : CyclicTask
    {
    }
}
