namespace Zallevia.DialogService
{
    /// <summary>
    /// The buttons a message dialog offers.
    /// </summary>
    public enum DialogButton
    {
        OK,

        /// <summary>
        /// The same value as <see cref="OK"/>.
        /// </summary>
        Ok = OK,
        YesNo,
        YesNoCancel
    }
}
