using Zallevia.CustomWindow;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiDialogDownload.Views
{
    /// <summary>
    /// Window host of the download dialog
    /// </summary>
    public partial class DownloadDialogWindow : ZalleviaMainWindow, IView
    {
        public DownloadDialogWindow()
        {
            InitializeComponent();
        }
    }
}
