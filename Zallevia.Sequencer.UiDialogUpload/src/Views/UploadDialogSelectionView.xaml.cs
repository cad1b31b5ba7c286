/*
 * Code-behind for the project selection view, a UserControl marked as a Prism view whose
 * constructor only loads its XAML.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiDialogUpload.Views
{
    /// <summary>
    /// Interaktionslogik für UploadDialogSelectionView.xaml
    /// </summary>
    public partial class UploadDialogSelectionView : UserControl, IView
    {
        public UploadDialogSelectionView()
        {
            InitializeComponent();
        }
    }
}
