/*
 * Window hosting the upload dialog; it derives from ZalleviaMainWindow, the type the dialog
 * commands receive and close.
 */
using System.Windows;
using Zallevia.CustomWindow;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Unity;

namespace Zallevia.Sequencer.UiDialogUpload.Views
{
    /// <summary>
    /// Interaktionslogik für UploadDialogWindow.xaml
    /// </summary>
    public partial class UploadDialogWindow : ZalleviaMainWindow, IView
    {
        public UploadDialogWindow()
        {
            InitializeComponent();
        }
    }
}
