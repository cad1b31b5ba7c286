namespace Zallevia.Sequencer.UiTeach.ViewModels
{
    /// <summary>
    /// Contains the operating mode for the current teach process.
    /// </summary>
    /// <remarks>Is used to decide, whether the current process is a simple jog process or an inch process (more complex).</remarks>
    public enum OperationMode
    {
        /// <summary>
        /// The complex teach process.
        /// </summary>
        ModeInch=0, 

        /// <summary>
        /// The simple jog movement.
        /// </summary>
        ModeJog=1
    }
}
