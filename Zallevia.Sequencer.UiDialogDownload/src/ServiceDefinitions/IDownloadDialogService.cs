/*
 * Contract for opening the download dialog, so callers can resolve it without knowing the window
 * type.
 */
namespace Zallevia.Sequencer.UiDialogDownload.ServiceDefinitions
{
    public interface IDownloadDialogService
    {
        void ShowDownloadDialog();
    }
}
