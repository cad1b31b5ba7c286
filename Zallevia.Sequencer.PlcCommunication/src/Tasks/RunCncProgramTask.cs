namespace Zallevia.Sequencer.PlcCommunication.Communication.Tasks
{
    /// <summary>
    /// Carries only the stepwise switch; this task names no program to run.
    /// </summary>
    public class RunCncProgramTask : CyclicTask
    {
        /// <summary>
        /// Step-wise execution of the G-Code program
        /// </summary>
        public bool Stepwise { get; set; }
    }
}
