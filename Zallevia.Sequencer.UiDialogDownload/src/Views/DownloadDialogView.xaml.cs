using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiDialogDownload.Views
{
    /// <summary>
    /// Interaction logic for DownloadDialogView.xaml
    /// </summary>
    public partial class DownloadDialogView : UserControl, IView
    {
        public DownloadDialogView()
        {
            InitializeComponent();
            // Prism's locator resolves DownloadDialogViewModel by naming convention and sets it as
            // DataContext.
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
