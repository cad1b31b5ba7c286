namespace Zallevia.Sequencer.UiDialogUpload.ViewModels
{
    /// <summary>
    /// Steps to upload a program to the plc.
    /// </summary>
    public enum UploadDialogStep
    {
        /// <summary>
        /// Selection is listed first, so it is this enum's default value.
        /// </summary>
        Selection,
        OverrideConfirmation
    }
}
