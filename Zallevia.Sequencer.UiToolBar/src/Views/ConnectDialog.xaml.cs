/*
 * Window for the connect dialog; it builds its XAML content and binds to the supplied view model,
 * which owns the commands and the result.
 */
namespace Zallevia.Sequencer.UiToolBar.Views
{
    using Zallevia.CustomWindow;
    using Zallevia.Sequencer.UiToolBar.ViewModels;

    public partial class ConnectDialog : ZalleviaMainWindow
    {
        public ConnectDialog(ConnectDialogViewModel viewModel) : base()
        {
            this.InitializeComponent();

            this.DataContext = viewModel;
        }

        public void Connect(int connectionId, object target)
        {
        }
    }
}
