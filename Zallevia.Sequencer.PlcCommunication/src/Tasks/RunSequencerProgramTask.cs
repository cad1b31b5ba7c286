namespace Zallevia.Sequencer.PlcCommunication.Communication.Tasks
{
    public class RunSequencerProgramTask : CyclicTask
    {
        /// <summary>
        /// Sequencer program number
        /// </summary>
        public int ProgramNumber { get; set; }

        /// <summary>
        /// ProgramNumber and LineNumber are plain ints with no range check. Both read zero when
        /// left unset.
        /// </summary>
        public int LineNumber { get; set; }

        /// <summary>
        /// Step-wise execution of the sequencer program
        /// </summary>
        public bool Stepwise { get; set; }
    }
}
