/*
 * Code-behind for the override confirmation view; its constructor only loads the XAML content.
 */
namespace Zallevia.Sequencer.UiDialogUpload.Views
{
    /// <summary>
    /// Interaktionslogik für OverrideConfirmationView.xaml
    /// </summary>
    public partial class OverrideConfirmationView
    {
        public OverrideConfirmationView()
        {
            InitializeComponent();
        }
    }
}
