/*
 * Window for choosing the resource location; it builds its XAML content and binds to the supplied
 * view model, which owns the commands and the chosen path.
 */
namespace Zallevia.Sequencer.UiToolBar.Views
{
    using Zallevia.CustomWindow;
    using Zallevia.Sequencer.UiToolBar.ViewModels;

    public partial class ResourceLocationSelectionDialog : ZalleviaMainWindow
    {
        public ResourceLocationSelectionDialog(ResourceLocationSelectionDialogViewModel viewModel) : base()
        {
            this.InitializeComponent();

            this.DataContext = viewModel;
        }

        public void Connect(int connectionId, object target)
        {
        }
    }
}
