namespace Zallevia.Sequencer.UiDialogUpload.ServiceDefinitions
{
    /// <summary>
    /// Shows the upload dialog.
    /// </summary>
    public interface IUploadDialogService
    {
        /// <summary>
        /// Shows the upload dialog.
        /// </summary>
        void ShowUploadDialog();
    }
}
