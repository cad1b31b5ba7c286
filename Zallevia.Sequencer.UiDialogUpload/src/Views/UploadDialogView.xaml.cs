/*
 * Code-behind for the upload dialog view, which loads its XAML and then lets Prism attach its view
 * model.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiDialogUpload.Views
{
    /// <summary>
    /// Interaction logic for UploadDialogView.xaml
    /// </summary>
    public partial class UploadDialogView : UserControl, IView
    {
        public UploadDialogView()
        {
            InitializeComponent();
            // Prism's locator assigns the DataContext here, after the controls exist.
            ViewModelLocationProvider.AutoWireViewModelChanged(this);
        }
    }
}
