/*
 * Holds an Axis, an int Step, and Vel, Acc and Dec as ints, plus a Positive flag; this Step is the
 * only field JogTask lacks.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication.Tasks
{
    public class InchTask : CyclicTask
    {
        public Axis Axis { get; set; }
        public int Step { get; set; }
        public int Vel { get; set; }
        public int Acc { get; set; }
        public int Dec { get; set; }
        public bool Positive { get; set; }
    }
}
