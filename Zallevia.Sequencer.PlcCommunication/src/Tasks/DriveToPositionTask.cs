namespace Zallevia.Sequencer.PlcCommunication.Communication.Tasks
{
    using System;

    /// <summary>
    /// Flags and their internal values are corresponding to the ones in PLC. Don't change this enum without adapting the PLC code.
    /// </summary>
    [Flags]
    public enum AdditionalAxis
    {
        /// <summary>
        /// Each additional axis owns one bit, so selections combine by OR: A | U is 9. None selects
        /// no additional axis, and X, Y and Z have no bit here.
        /// </summary>
        None = 0,
        A = 1,
        B = 2,
        C = 4,
        U = 8,
        V = 16,
        W = 32,
    }

    /// <summary>
    /// A task to move to a position.
    /// </summary>
    public class DriveToPositionTask : CyclicTask
    {
        public AdditionalAxis AdditionalAxis { get; set; }
        
        /// <summary>
        /// Targets are whole numbers, unlike the double positions kept in PlcState.
        /// </summary>
        public int TargetPositionX { get; set; }
        public int TargetPositionY { get; set; }
        public int TargetPositionZ { get; set; }
        public int TargetPositionA { get; set; }
        public int TargetPositionB { get; set; }
        public int TargetPositionC { get; set; }
        public int TargetPositionU { get; set; }
        public int TargetPositionV { get; set; }
        public int TargetPositionW { get; set; }

        public int Vel { get; set; }
        public int Acc { get; set; }
        public int Dec { get; set; }
    }
}
