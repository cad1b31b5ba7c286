/*
 * Opens the download dialog modally by creating a new DownloadDialogWindow on every call, so no
 * window state carries over between openings.
 */
using Zallevia.Sequencer.UiDialogDownload.Views;

namespace Zallevia.Sequencer.UiDialogDownload.ServiceDefinitions
{
    public class DownloadDialogService : IDownloadDialogService
    {
        public DownloadDialogService()
        {
        }

        public void ShowDownloadDialog()
        {
            var window = new DownloadDialogWindow();
            window.ShowDialog();
        }
    }
}
