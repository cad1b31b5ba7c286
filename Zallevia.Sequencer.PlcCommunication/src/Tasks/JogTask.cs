/*
 * Carries the same Axis, Vel, Acc, Dec and Positive fields as InchTask, but has no Step.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication.Tasks
{
    public class JogTask : CyclicTask
    {
        public Axis Axis { get; set; }
        public int Vel { get; set; }
        public int Acc { get; set; }
        public int Dec { get; set; }
        public bool Positive { get; set; }
    }
}
