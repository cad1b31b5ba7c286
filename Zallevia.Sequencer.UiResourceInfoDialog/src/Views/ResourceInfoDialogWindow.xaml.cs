/*
 * Code-behind for the info dialog. It binds the window to the view model passed in by the caller,
 * so a replacement window shows the same content. The window also becomes topmost when activated.
 */
using Zallevia.CustomWindow;
using Zallevia.Sequencer.UiResourceInfoDialog.ViewModels;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zallevia.Sequencer.UiResourceInfoDialog.Views
{
    /// <summary>
    /// Interaction logic for ResourceInfoDialogWindow.xaml
    /// </summary>
    public partial class ResourceInfoDialogWindow : ZalleviaMainWindow, IView
    {
        public ResourceInfoDialogWindow(ResourceInfoViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Topmost is applied on every activation. Once it has been activated, the window stays
            // above windows that are not topmost.
            Topmost = true;
        }
    }
}
