namespace Zallevia.DialogService
{
    /// <summary>
    /// The answer a dialog gives back.
    /// </summary>
    public enum DialogResult
    {
        OK,
        Cancel,
        Yes,
        No,

        /// <summary>
        /// The same value as <see cref="OK"/>.
        /// </summary>
        Accept = OK
    }
}
