using Zallevia.Sequencer.Entities.ProgramElements;
using Microsoft.Practices.Prism.Mvvm;

namespace Zallevia.Sequencer.UiDialogUpload.ViewModels
{
    /// <summary>
    /// This view model controls the dialog, which handles potentially overridden projects
    /// </summary>
    public class OverrideConfirmationViewModel : BindableBase
    {
        /// <summary>
        /// Handle to the upload selection for this
        /// </summary>
        private UploadSettingsStore _uploadSettingsStore;

        /// <summary>
        /// Current definition, which is shown in the dialog
        /// </summary>
        private ProjectUploadInfo _currentDefinition;

        /// <summary>
        /// Header in the dialog
        /// </summary>
        private string _headerText;

        /// <summary>
        /// Header, which shows the name of the project that will be overridden
        /// </summary>
        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                SetProperty(ref _headerText, value);
            } 
        }

        /// <summary>
        /// COntructor
        /// </summary>
        /// <param name="uploadSettingsStore"></param>
        public OverrideConfirmationViewModel(UploadSettingsStore uploadSettingsStore)
        {
            _uploadSettingsStore = uploadSettingsStore;
            // Placeholder text; InitNext replaces it before the confirmation step shows a project.
            _headerText = "Invisible";
        }

        /// <summary>
        /// Allows check if there are more projects, which cold be overridden
        /// </summary>
        /// <returns></returns>
        public bool HasNext()
        {
            // Looks ahead from the current entry without moving; call InitNext only after this
            // returns true.
            return FindNext(_currentDefinition, _uploadSettingsStore.SelectedProjects) != null;
        }

        /// <summary>
        /// Starts the upload check
        /// </summary>
        public void InitViewModel()
        {
            // Resetting to null makes the next search start at the first selected project; without
            // it a second pass would continue from the last one.
            _currentDefinition = null;
        }

        /// <summary>
        /// Inits the header with the next override project
        /// </summary>
        public void InitNext()
        {
            // Precondition: HasNext was true, otherwise this is null and the header line throws.
            _currentDefinition = FindNext(_currentDefinition, _uploadSettingsStore.SelectedProjects);
            HeaderText = $"Do you really want to override the existing project \"{_currentDefinition.UploadName}\" on the plc?";
        }

        /// <summary>
        /// Removes the current definition from the list of selected projects
        /// </summary>
        public void RemoveCurrentFromSelection()
        {
            // The entry stays in the list so FindNext can still locate it; the upload loop skips
            // it instead.
            _currentDefinition.Skip = true;
        }        

        /// <summary>
        /// Find's the next project, which is overridden
        /// </summary>
        private ProjectUploadInfo FindNext(ProjectUploadInfo currentProjectDefinition, System.Collections.Generic.List<ProjectUploadInfo> allItems)
        {
            var index = 0;
            // IndexOf compares by reference; an entry no longer in the list gives -1, so the
            // search restarts at 0.
            if (currentProjectDefinition != null)
                index = allItems.IndexOf(currentProjectDefinition) + 1;

            for (; index < allItems.Count; ++index)
            {
                if (allItems[index].IsOverriding)
                {
                    return allItems[index];
                }
            }

            return null;
        }
    }
}
