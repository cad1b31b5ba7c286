using Zallevia.Sequencer.UiDialogUpload.Views;

namespace Zallevia.Sequencer.UiDialogUpload.ServiceDefinitions
{
    /// <summary>
    /// Shows the dialog to upload projects from the device.
    /// </summary>
    public class UploadDialogService : IUploadDialogService
    {
        /// <summary>
        /// Creates a new instance of the <see cref="UploadDialogService"/> class.
        /// </summary>
        public UploadDialogService()
        {
        }

        /// <summary>
        /// Shows the upload dialog.
        /// </summary>
        public void ShowUploadDialog()
        {
            // ShowDialog runs the window modally, so this call returns only after the user closes
            // the dialog.
            var dialog = new UploadDialogWindow();
            dialog.ShowDialog();
        }
    }
}
