/*
 * The service keeps one view model for its whole lifetime and a window bound to it. ShowInfoDialog
 * fills the view model from the project's resources for the argument type, then shows the window.
 * UpdateInfoDialog refreshes the content only while that window is visible, so calls made while it
 * is closed do nothing.
 */
using Zallevia.Sequencer.Entities;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Language;
using Zallevia.Sequencer.UiResourceInfoDialog.Resources;
using Zallevia.Sequencer.UiResourceInfoDialog.Views;
using Zallevia.Sequencer.UiResourceInfoDialog.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;

namespace Zallevia.Sequencer.UiResourceInfoDialog.ServiceDefinitions
{
    public class ResourceInfoDialogService : IResourceInfoDialogService
    {
        private ResourceInfoDialogWindow _infoResourceInfoDialogWindow;
        /// <summary>
        /// Created once in the constructor and handed to every new window, so a replacement window
        /// starts with the content loaded last.
        /// </summary>
        private ResourceInfoViewModel _resourceInfoViewModel;

        public ResourceInfoDialogService()
        {
            _resourceInfoViewModel = new ResourceInfoViewModel();
        }

        public void UpdateInfoDialog(Project selectedProject, ArgumentTypes resourceType)
        {
            // A null or non-visible window means there is nothing on screen to refresh.
            if (_infoResourceInfoDialogWindow != null && _infoResourceInfoDialogWindow.IsVisible)
            {
                _resourceInfoViewModel.SetArgumentType(selectedProject, resourceType);
            }
        }

        public void ShowInfoDialog(Project selectedProject, ArgumentTypes resourceType)
        {
            if (_infoResourceInfoDialogWindow == null || !_infoResourceInfoDialogWindow.IsVisible)
            {
                // WPF cannot show a window again after it has been closed, so any window that is
                // not visible is replaced by a new one.
                _infoResourceInfoDialogWindow = new ResourceInfoDialogWindow(_resourceInfoViewModel);
            }

            _resourceInfoViewModel.SetArgumentType(selectedProject, resourceType);

            if (!_infoResourceInfoDialogWindow.IsVisible)
            {
                _infoResourceInfoDialogWindow.Show();
            }
        }
    }
}
